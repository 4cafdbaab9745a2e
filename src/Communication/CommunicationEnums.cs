namespace Keyence.LJNavigator.Communication
{
    /// <summary>How a device is connected.</summary>
    public enum DeviceType
    {
        /// <summary>Connected through USB.</summary>
        USB,
        /// <summary>Connected through Ethernet.</summary>
        Ether,
        /// <summary>A controller whose connection is not known yet.</summary>
        Controller,
        /// <summary>An unknown device.</summary>
        Unknown,
    }

    /// <summary>The kind of a unit in a controller system.</summary>
    public enum DeviceID
    {
        /// <summary>The controller itself.</summary>
        Controller,
        /// <summary>The head on port A.</summary>
        HeadA,
        /// <summary>An extension unit.</summary>
        ExtendUnit,
        /// <summary>A display unit.</summary>
        DisplayUnit,
    }

    /// <summary>How a controller gets its IP address at startup.</summary>
    public enum BootModeType
    {
        /// <summary>The stored IP address, subnet mask and gateway are used.</summary>
        Static,
        /// <summary>The address is obtained through BOOTP.</summary>
        BOOTP,
    }

    /// <summary>Rate limiting of the fast communication.</summary>
    public enum RateLimitingType
    {
        /// <summary>No rate limiting.</summary>
        Off,
        /// <summary>1 ms.</summary>
        Limit1ms,
        /// <summary>2 ms.</summary>
        Limit2ms,
    }

    /// <summary>Result of a call to a controller.</summary>
    public enum ReturnCode
    {
        /// <summary>The call succeeded.</summary>
        Success,
        /// <summary>The call was cancelled.</summary>
        Cancel,
        /// <summary>The controller refused the command.</summary>
        Command_Result_Error,
        /// <summary>The controller is busy with another command.</summary>
        UpdateMessage_Host_Command_Busy,
        /// <summary>No controller answers at the address.</summary>
        Device_Not_Found,
    }

    /// <summary>Operating status of a controller.</summary>
    public enum ControllerStatus
    {
        /// <summary>The controller works normally.</summary>
        Normal,
        /// <summary>The controller is in error.</summary>
        ErrorStatus,
    }
}
