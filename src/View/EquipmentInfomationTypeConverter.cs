/*
 * Builds the property list this TypeConverter reports for an object, hiding or locking properties
 * according to NullInvisible and EnabledCondition attributes. GetProperties reads each attribute's
 * Name, finds that sibling property in the same collection and reads its value from the object. A
 * null sibling hides the property and a false sibling makes it read-only. GetPropertiesSupported
 * returns true so that callers browsing properties ask this converter for the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Keyence.LJNavigator.View
{
    /// <summary>
    /// EquipmentInfomationTypeConverter へのサマリーコメントを制定します。
    /// </summary>
    internal class EquipmentInfomationTypeConverter : TypeConverter
    {
        /// <summary>
        /// オブジェクトのプロパティを取得します。
        /// </summary>
        /// <param name="context">コンテキスト情報。</param>
        /// <param name="value">プロパティを返すオブジェクト。</param>
        /// <param name="attributes"> オブジェクトのフィルタリングに使う属性の配列。</param>
        /// <returns>プロパティ記述情報コレクション。</returns>
        /// <filterpriority>1</filterpriority>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Collects the descriptors that are kept, in the order TypeDescriptor returned them.
            var propertyList = new List<PropertyDescriptor>();


            //リストの表示/非表示用情報を保持する辞書
            var nullInvisibleDic = new Dictionary<string, bool>();

            //リストの選択可能状態用情報を保持する辞書
            var enabledConditionDic = new Dictionary<string, bool>();

            // The lookups below search this same collection, which is already filtered by
            // attributes, so a referenced property that the filter removed counts as not found.
            var properties = TypeDescriptor.GetProperties(value, attributes);

            foreach (PropertyDescriptor pd in properties)
            {
                // When true the property is dropped.
                var hiddenFlag = false;
                var blockedFlag = false;


                // Each NullInvisible attribute assigns hiddenFlag and each EnabledCondition
                // attribute assigns blockedFlag, so when several of one kind are present the last
                // one read decides.
                foreach (var attribute in pd.Attributes)
                {
                    if (attribute is NullInvisibleAttribute)
                    {
                        var ni = attribute as NullInvisibleAttribute;
                        if (string.IsNullOrEmpty(ni.Name))
                        {
                            //見つからなかった場合はリストに表示しない
                            hiddenFlag = true;
                        }
                        else
                        {
                            // Each referenced name is looked up and read at most once per call;
                            // later properties that point at the same name reuse the cached
                            // result.
                            if (!nullInvisibleDic.ContainsKey(ni.Name))
                            {
                                // The second argument makes the name match ignore case.
                                var relationalPd = properties.Find(ni.Name, true);
                                if (relationalPd != null)
                                {
                                    //指定したプロパティ値がnullかどうか
                                    nullInvisibleDic[ni.Name] = relationalPd.GetValue(value) != null;
                                }
                                else
                                {
                                    //見つからなかった場合はリストに表示しない
                                    nullInvisibleDic[ni.Name] = false;
                                }
                            }
                            // Example: with [NullInvisible("X")] and X returning null, the cached
                            // entry is false, so hiddenFlag becomes true and the property is
                            // dropped.
                            hiddenFlag = !nullInvisibleDic[ni.Name];
                        }
                    }
                    else if (attribute is EnabledConditionAttribute)
                    {
                        var ec = attribute as EnabledConditionAttribute;
                        if (string.IsNullOrEmpty(ec.Name))
                        {
                            //名前が指定されていない場合はリストに表示しない
                            hiddenFlag = true;
                        }
                        else
                        {
                            if (!enabledConditionDic.ContainsKey(ec.Name))
                            {
                                var relationalPd = properties.Find(ec.Name, true);
                                if (relationalPd != null)
                                {
                                    //指定したプロパティ値がfalseなら選択できない
                                    enabledConditionDic[ec.Name] = (bool)relationalPd.GetValue(value);
                                }
                                else
                                {
                                    //見つからなかった場合は選択できない
                                    enabledConditionDic[ec.Name] = false;
                                }
                            }
                            // Example: with [EnabledCondition("X")] and X returning false,
                            // blockedFlag becomes true, so the property stays listed but
                            // read-only.
                            blockedFlag = !enabledConditionDic[ec.Name];
                        }
                    }
                }


                if (!hiddenFlag)
                {
                    //ReadOnly属性を上書きして、プロパティの選択可能状態を変更する。
                    var attributeList = new List<Attribute>();
                    foreach (Attribute attribute in pd.Attributes)
                    {
                        // Any ReadOnly attribute already on the property is removed so the flag
                        // computed here replaces it; a property declared ReadOnly(true) becomes
                        // editable when no condition blocks it.
                        if (attribute is ReadOnlyAttribute == false)
                            attributeList.Add(attribute);
                    }
                    attributeList.Add(new ReadOnlyAttribute(blockedFlag));


                    // The new descriptor wraps pd with the rewritten attribute list.
                    propertyList.Add(TypeDescriptor.CreateProperty(value.GetType(), pd, attributeList.ToArray()));
                }
            }

            return new PropertyDescriptorCollection(propertyList.ToArray());
        }


        /// <summary>
        /// このオブジェクトでは、指定したコンテキストを使ってオブジェクトのプロパティ リストを取得できるかどうかを示します。 
        /// </summary>
        /// <param name="context">コンテキスト情報。 </param>
        /// <returns>GetProperties メソッドでオブジェクトのプロパティ リストを取得できる場合は true。それ以外の場合は false。 </returns>
        /// <filterpriority>1</filterpriority>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
