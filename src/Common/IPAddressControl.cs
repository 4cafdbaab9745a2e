using System;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Windows.Forms;

namespace Keyence.LJNavigator.Common
{
    /// <summary>
    /// Names the four octet fields of an <see cref="IPAddressControl" />.
    /// </summary>
    public enum IPFieldType
    {
        /// <summary>The first (leftmost) octet.</summary>
        First,

        /// <summary>The second octet.</summary>
        Second,

        /// <summary>The third octet.</summary>
        Third,

        /// <summary>The last (rightmost) octet.</summary>
        Last,
    }

    /// <summary>
    /// An IPv4 address input made of four octet fields separated by dots.
    /// </summary>
    public class IPAddressControl : UserControl
    {
        #region Define

        private const int FieldCount = 4;
        private const int MaxDigits = 3;
        private const int FieldWidth = 28;
        private const int DotWidth = 8;
        private const int EdgeMargin = 2;
        private const int ControlHeight = 20;
        #endregion

        #region Fields

        private readonly TextBox[] _fields = new TextBox[FieldCount];
        private readonly int[] _low = new int[FieldCount];
        private readonly int[] _high = { 255, 255, 255, 255 };
        private int _movedOnByDigit = -1;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IPAddressControl" /> class.
        /// </summary>
        public IPAddressControl()
        {
            // A sunken border and the window colour behind borderless fields make the row look
            // like a single text box.
            BorderStyle = BorderStyle.Fixed3D;
            BackColor = SystemColors.Window;
            ClientSize = new Size(2 * EdgeMargin + FieldCount * FieldWidth + (FieldCount - 1) * DotWidth, ControlHeight - 4);

            var x = EdgeMargin;
            for (var i = 0; i < FieldCount; i++)
            {
                var field = new TextBox
                {
                    BorderStyle = BorderStyle.None,
                    MaxLength = MaxDigits,
                    TextAlign = HorizontalAlignment.Center,
                    Width = FieldWidth,
                };
                field.Location = new Point(x, (ClientSize.Height - field.Height) / 2);
                field.KeyPress += OnFieldKeyPress;
                field.Leave += OnFieldLeave;
                _fields[i] = field;
                Controls.Add(field);
                x += FieldWidth;

                if (i < FieldCount - 1)
                {
                    var dot = new Label
                    {
                        Text = ".",
                        TextAlign = ContentAlignment.MiddleCenter,
                        BackColor = SystemColors.Window,
                        Bounds = new Rectangle(x, 0, DotWidth, ClientSize.Height),
                    };
                    Controls.Add(dot);
                    x += DotWidth;
                }
            }
        }
        #endregion

        #region Property

        /// <summary>
        /// Gets or sets the address as "a.b.c.d"; an empty field counts as 0, and a value that
        /// is not four numbers of 0-255 empties the fields.
        /// </summary>
        public override string Text
        {
            get
            {
                var values = new string[FieldCount];
                for (var i = 0; i < FieldCount; i++)
                {
                    values[i] = GetValue(i).ToString(CultureInfo.InvariantCulture);
                }
                return string.Join(".", values);
            }
            set
            {
                var parts = (value ?? string.Empty).Split('.');
                var octets = new byte[FieldCount];
                if (parts.Length != FieldCount)
                {
                    Clear();
                    return;
                }
                for (var i = 0; i < FieldCount; i++)
                {
                    if (!byte.TryParse(parts[i].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out octets[i]))
                    {
                        Clear();
                        return;
                    }
                }
                for (var i = 0; i < FieldCount; i++)
                {
                    _fields[i].Text = octets[i].ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Gets the address the fields hold.
        /// </summary>
        public IPAddress IPAddress
        {
            get { return IPAddress.Parse(Text); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Limits a field to the range <paramref name="low" /> to <paramref name="high" />.
        /// </summary>
        /// <param name="field">The field to limit.</param>
        /// <param name="low">The smallest value; a field below it is raised to it when it loses focus.</param>
        /// <param name="high">The largest value; key presses that would exceed it are refused.</param>
        public void SetIPRange(IPFieldType field, int low, int high)
        {
            _low[(int)field] = low;
            _high[(int)field] = high;
        }

        /// <summary>
        /// Empties the four fields.
        /// </summary>
        public void Clear()
        {
            foreach (var field in _fields)
            {
                field.Text = string.Empty;
            }
        }

        /// <summary>
        /// Returns the number in a field; an empty field counts as 0.
        /// </summary>
        private int GetValue(int index)
        {
            int value;
            return int.TryParse(_fields[index].Text, NumberStyles.None, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// Moves the focus to the field after <paramref name="index" />, if there is one.
        /// </summary>
        private void FocusNext(int index)
        {
            if (index < FieldCount - 1)
            {
                _fields[index + 1].Focus();
                _fields[index + 1].SelectAll();
            }
        }

        /// <summary>
        /// Accepts digits up to the field's high limit, and moves on after "." or a third digit.
        /// </summary>
        private void OnFieldKeyPress(object sender, KeyPressEventArgs e)
        {
            var field = (TextBox)sender;
            var index = Array.IndexOf(_fields, field);
            var movedOnByDigit = _movedOnByDigit == index;
            _movedOnByDigit = -1;

            // A "." right after a third digit moved the focus here separates that octet.
            if (e.KeyChar == '.')
            {
                e.Handled = true;
                if (!movedOnByDigit)
                {
                    FocusNext(index);
                }
                return;
            }

            // Control characters such as Backspace keep their normal behaviour.
            if (char.IsControl(e.KeyChar))
            {
                return;
            }

            // Only ASCII digits; char.IsDigit would also let other scripts' digits through.
            if (e.KeyChar < '0' || e.KeyChar > '9')
            {
                e.Handled = true;
                return;
            }

            var text = field.Text;
            var newText = text.Substring(0, field.SelectionStart) + e.KeyChar + text.Substring(field.SelectionStart + field.SelectionLength);
            if (newText.Length > MaxDigits || int.Parse(newText, CultureInfo.InvariantCulture) > _high[index])
            {
                e.Handled = true;
                return;
            }

            if (newText.Length == MaxDigits)
            {
                // The digit is inserted here rather than by the text box, so it lands in this
                // field before the focus moves on.
                e.Handled = true;
                field.Text = newText;
                field.SelectionStart = newText.Length;
                FocusNext(index);
                _movedOnByDigit = index + 1;
            }
        }

        /// <summary>
        /// Raises a field below its low limit to that limit.
        /// </summary>
        private void OnFieldLeave(object sender, EventArgs e)
        {
            var index = Array.IndexOf(_fields, sender);
            if (GetValue(index) < _low[index])
            {
                _fields[index].Text = _low[index].ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion
    }
}
