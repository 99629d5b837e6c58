using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;
using System.ComponentModel;

namespace FenraNo.Base
{
    /// <summary>
    /// Das generische Dynamic Objekt speichert die benötigten Parameter für die DynamicXaml-Darstellung.
    /// </summary>
    public class SiCDynamicObject : SiIDataMerger
    {
        public const string DataMergerKey = "__DataMerger";
        public const string SourceDataTypeKey = "__SourceDataType";
        public const string SourceDataKey = "__SourceData";

        private ExpandoObject _expandoObject = new ExpandoObject();

        /// <summary>
        /// Das Dynamische Objekt.
        /// </summary>
        /// <value>ExpandoObject.</value>
        public object Data
        {
            get { return _expandoObject; }
        }

        /// <summary>
        /// Ruft die Felder eines Type-Objekts ab. Standardmäßig wird <c>GetFields</c> aufgerufen.
        /// </summary>
        /// <param name="type">Type für die die Felder abgefragt werden sollen.</param>
        protected virtual IEnumerable<FieldInfo> GetFields(Type type)
        {
            return type.GetFields();
        }

        /// <summary>
        /// Ruft die inneren Felder eines Type-Objekts ab. Standardmäßig wird <c>GetFields</c> aufgerufen.
        /// </summary>
        /// <param name="type">Type für die die Felder abgefragt werden sollen.</param>
        protected virtual IEnumerable<FieldInfo> GetInnerFields(Type type)
        {
            return type.GetFields();
        }

        /// <summary>
        /// Initialisiert das <c>ExpandoObject</c> mit den passenden Parametern.
        /// </summary>
        /// <param name="dataType"><c>Type</c> der zu initialisierenden Daten.</param>
        /// <param name="dic">Dictionary, in dem die Daten abgelegt werden sollen.</param>
        protected void Initialize(Type dataType, IDictionary<string, object> dic)
        {
            foreach (FieldInfo fi in GetFields(dataType))
            {
                var defaultValue = GetDefaultValue(dataType, fi);
                SetFieldValue(dataType, fi, defaultValue, defaultValue, dic);
            }
        }

        /// <summary>
        /// Liefert den Standardwert für den angegebenen Parameter.
        /// </summary>
        /// <param name="dataType"><c>Type</c> der zu initialisierenden Daten.</param>
        /// <param name="fi">Feld, für das der Standardwert ermittelt wird.</param>
        /// <returns>den Standardwert für den angegebenen Parameter.</returns>
        protected virtual object GetDefaultValue(Type dataType, FieldInfo fi)
        {
            Type fieldType = fi.FieldType;
            object[] attrs = fi.GetCustomAttributes(typeof(DefaultValueAttribute), true);
            if (attrs.Length == 0)
                attrs = fieldType.GetCustomAttributes(typeof(DefaultValueAttribute), true);
            if (attrs.Length == 1)
            {
                object result = ((DefaultValueAttribute)attrs[0]).Value;
                if (result is Type && !typeof(Type).IsAssignableFrom(fieldType))
                {
                    Type valueType = (Type)result;
                    if (typeof(IDictionary<string, object>).IsAssignableFrom(valueType))
                    {
                        IDictionary<string, object> newDictionary = (IDictionary<string, object>)Activator.CreateInstance(valueType);
                        Initialize(fieldType, newDictionary);
                        return newDictionary;
                    }
                    if (typeof(SiIDataMerger).IsAssignableFrom(valueType))
                    {
                        var dataMerger = (SiIDataMerger)Activator.CreateInstance(valueType);
                        dataMerger.Initialize(fieldType);
                        return dataMerger.Data;
                    }
                }
                return result;
            }
            else
            {
                if (fieldType == typeof(Nullable<bool>))
                    return false;
                if (fieldType.IsValueType)
                    return Activator.CreateInstance(fieldType);
            }

            return null;
        }

        /// <summary>
        /// Initialisiert die Daten.
        /// </summary>
        /// <param name="dataType"><c>Type</c> der zu initialisierenden Daten.</param>
        public void Initialize(Type dataType)
        {
            if (dataType == null)
                throw new ArgumentNullException("dataType");

            IDictionary<string, object> dic = _expandoObject;
            dic[DataMergerKey] = this;
            dic[SourceDataTypeKey] = dataType;
            dic[SourceDataKey] = Activator.CreateInstance(dataType);

            Initialize(dataType, dic);
        }

        /// <summary>
        /// Aktualisiert die Parameter der Darstellung.
        /// </summary>
        /// <param name="info">Daten, mit denen aktualisiert wird.</param>
        public void Update(object info)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            Update(info, _expandoObject);
        }

        /// <summary>
        /// Aktualisiert die Felder eines Dictionaries mit den Informationen der angegebenen Werte.
        /// </summary>
        /// <param name="info">Zu aktualisierende info.</param>
        /// <param name="dic">Zu aktualisierende Dictionary.</param>
        protected void Update(object info, IDictionary<string, object> dic)
        {
            IEnumerable<FieldInfo> fields = this.GetFields(info.GetType());
            foreach (FieldInfo fi in fields)
            {
                object value;
                value = fi.GetValue(info);
                object dataValue = value;
                if (CalculateUpdateValue(fi, ref value))
                {
                    SetFieldValue(info, fi, value, dataValue, dic);
                }
            }
        }

        /// <summary>
        /// Berechnet zu aktualisierende Werte.
        /// </summary>
        /// <param name="fi">Field mit durchzugeführender Berechnung.</param>
        /// <param name="value">Angegebener Wert.</param>
        protected virtual bool CalculateUpdateValue(FieldInfo fi, ref object value)
        {
            if (fi.FieldType == typeof(Nullable<bool>))
            {
                if (((Nullable<bool>)value).HasValue)
                    value = ((Nullable<bool>)value).Value;
                else
                    return false;
            }

            if (fi.FieldType == typeof(string) && value == null)
                return false;

            return true;
        }

        /// <summary>
        /// Liefert den Wert der internen Daten.
        /// </summary>
        /// <param name="propertyName">Name des zurückzugebenden Werts.</param>
        public bool TryGetValue(string propertyName, out object value)
        {
            return ((IDictionary<string, object>)_expandoObject).TryGetValue(propertyName, out value);
        }

        /// <summary>
        /// Liefert den Wert der internen Daten.
        /// </summary>
        /// <param name="propertyName">Name des zurückzugebenden Werts.</param>
        public bool TryGetValue<T>(string propertyName, out T value)
        {
            object val;
            if (((IDictionary<string, object>)_expandoObject).TryGetValue(propertyName, out val) && val is T)
            {
                value = (T)val;
                return true;
            }
            value = default(T);
            return false;
        }

        /// <summary>
        /// Liefert den zu verwendenden Namen.
        /// </summary>
        protected virtual string GetName(FieldInfo fi, string name)
        {
            if (name.StartsWith("m_"))
                name = name.Substring(2);
            if (name.Length > 2)
            {
                Type type = fi.FieldType;
                if (type.IsEnum && name[0] == 'e' && Char.IsUpper(name[1]))
                    name = name.Substring(1);
                else if (type == typeof(string) && name[0] == 's' && Char.IsUpper(name[1]))
                    name = name.Substring(1);
                else if ((type == typeof(long) || type == typeof(int)) && (name[0] == 'i' || name[0] == 'n' || name[0] == 'l') && Char.IsUpper(name[1]))
                    name = name.Substring(1);
                else if ((type == typeof(ulong) || type == typeof(int)) && name.StartsWith("ui") && Char.IsUpper(name[2]))
                    name = name.Substring(2);
                else if (type == typeof(bool) && name[0] == 'b' && Char.IsUpper(name[1]))
                    name = name.Substring(1);
                else if (type == typeof(double) && name[0] == 'd' && Char.IsUpper(name[1]))
                    name = name.Substring(1);
                else if (type == typeof(float) && name[0] == 'f' && Char.IsUpper(name[1]))
                    name = name.Substring(1);
                else if ((type == typeof(ulong) || type == typeof(uint)) && name.Length > 4 && name[0] == 'u' && (name[1] == 'i' || name[1] == 'l') && Char.IsUpper(name[2]))
                    name = name.Substring(2);
            }
            if (name.Length > 1 && name[0] == '_')
                name = name.Substring(1);
            return Char.ToUpper(name[0]) + name.Substring(1);
        }

        public delegate string Replace(string name);

        /// <summary>
        /// Liefert oder setzt einen Wert der internen Daten.
        /// </summary>
        /// <param name="propertyName">Name des zurückzugebenden Werts.</param>
        public object this[string propertyName]
        {
            get { return ((IDictionary<string, object>)_expandoObject)[propertyName]; }
            set { ((IDictionary<string, object>)_expandoObject)[propertyName] = value; }
        }

        /// <summary>
        /// Liefert den Wert der internen Daten.
        /// </summary>
        /// <param name="propertyName">Name des zurückzugebenden Werts.</param>
        public T Get<T>(string propertyName)
        {
            return (T)((IDictionary<string, object>)_expandoObject)[propertyName];
        }

        /// <summary>
        /// Aktualisiert die Felder des angegebenen Dictionaries mit den Informationen des angegebenen Values.
        /// </summary>
        /// <param name="component">part of data.</param>
        /// <param name="fi">Zu aktualisierendes Field.</param>
        /// <param name="value">Anzugebender Wert.</param>
        /// <param name="dic">Zu aktualisierendes Dictionary.</param>
        protected virtual void SetFieldValue(object component, FieldInfo fi, object value, object dataValue, IDictionary<string, object> dic)
        {
            string name = GetName(fi, fi.Name);
            object sourceData;
            dic.TryGetValue(SourceDataKey, out sourceData);

            object oldValue;
            if (dic.TryGetValue(name, out oldValue))
            {
                IDictionary<string, object> innerDictionary = oldValue as IDictionary<string, object>;
                if (innerDictionary != null)
                {
                    object dataMergerValue;
                    if (innerDictionary.TryGetValue(DataMergerKey, out dataMergerValue))
                    {
                        if (value != null)
                            ((SiIDataMerger)dataMergerValue).Update(value);
                    }
                    else if (value != null)
                    {
                        Update(value, innerDictionary);
                    }
                }
                else
                {
                    if (oldValue is SiIDataMerger)
                    {
                        if (value != null)
                            ((SiIDataMerger)oldValue).Update(value);
                    }
                    else
                    {
                        if (value != null && oldValue != null && HasInnerValue(value))
                        {
                            dataValue = UpdateInnerValue(value, oldValue);
                            dic[name] = dataValue;
                        }
                        else if (value != null && oldValue != null && HasInnerValueList(value))
                        {
                            dataValue = UpdateInnerValueList(value, oldValue);
                            dic[name] = dataValue;
                        }
                        else
                        {
                            dic[name] = value;
                        }
                        if (sourceData != null && fi.IsLiteral == false && fi.IsInitOnly == false && fi.IsStatic == false)
                        {
                            fi.SetValue(sourceData, dataValue);
                        }
                    }
                }
            }
            else
            {
                dic.Add(name, value);
            }
        }

        /// <summary>
        /// Aktualisiert die Felder des angegebenen Dictionaries mit den Informationen des angegebenen Values.
        /// </summary>
        /// <param name="value">Anzugebender Wert.</param>
        /// <param name="oldVlaue">Anzugebender Wert.</param>
        protected virtual object UpdateInnerValue(object value, object oldVlaue)
        {
            return value;
        }

        /// <summary>
        /// Aktualisiert die Werte in einer Liste wit den Informationen des angegebenen Values.
        /// </summary>
        /// <param name="value">Anzugebender Wert.</param>
        /// <param name="oldVlaue">Anzugebender Wert.</param>
        protected virtual object UpdateInnerValueList(object value, object oldVlaue)
        {
            return value;
        }

        /// <summary>
        /// Prüft, ob ein Inhalt vorhanden ist.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected virtual bool HasInnerValue(object value)
        {
            return false;
        }

        /// <summary>
        /// Prüft, ob ein Inhalt einer Liste vorliegt.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected virtual bool HasInnerValueList(object value)
        {
            return false;
        }

        /// <summary>
        /// Liefert den <c>Type</c> der angegebenen Daten.
        /// </summary>
        public Type SourceType
        {
            get
            {
                object dataType;
                if (((IDictionary<string, object>)_expandoObject).TryGetValue(SourceDataTypeKey, out dataType))
                {
                    return dataType as Type;
                }
                return null;
            }
        }

        /// <summary>
        /// Liefert die Quelldaten der angegebenen Daten.
        /// </summary>
        public object SourceData
        {
            get
            {
                object data;
                if (((IDictionary<string, object>)_expandoObject).TryGetValue(SourceDataKey, out data))
                {
                    return data;
                }
                return null;
            }
        }

        /// <summary>
        /// Liefert den <c>DataMerger</c> der angegebenen Daten.
        /// </summary>
        public SiIDataMerger DataMerger
        {
            get
            {
                object dataMerger;
                if (((IDictionary<string, object>)_expandoObject).TryGetValue(DataMergerKey, out dataMerger))
                {
                    return dataMerger as SiIDataMerger;
                }
                return null;
            }
        }

        /// <summary>
        /// Konvertiert einen Enumerations-Wert in die entsprechenden <c>bool</c>-Werte für das DynamicObject.
        /// </summary>
        /// <param name="enumValue">Konvertierender <c>enum</c>-Wert.</param>
        /// <param name="nameReplace">Methode zur Konvertierung der Namen.</param>
        /// <param name="enumType">Type der Enumeration.</param>
        public void EnumToFlags(object enumValue, Replace nameReplace = null, Type enumType = null)
        {
            if (enumValue == null)
                throw new ArgumentNullException("enumValue");

            var tp = enumType ?? enumValue.GetType();
            var val = Convert.ToUInt64(enumValue);

            IDictionary<string, object> dic = _expandoObject;
            foreach (string name in Enum.GetNames(tp))
            {
                var newName = nameReplace != null ? nameReplace(name) : name;
                if (!String.IsNullOrEmpty(newName))
                {
                    var flag = Convert.ToUInt64(Enum.Parse(tp, name));
                    dic[newName] = flag == 0 ? val == 0 : (val & flag) == flag;
                }
            }
        }

        /// <summary>
        /// Standard for recursive dynamic XAML generation.
        /// </summary>
        public class SiCDefaultValueRef : System.ComponentModel.DefaultValueAttribute
        {
            private string _typeName;
            private string _value;

            /// <summary>
            /// Standard for recursive dynamic XAML generation.
            /// </summary>
            /// <param name="typeName"></param>
            /// <param name="value"></param>
            public SiCDefaultValueRef(string typeName, string value)
                : base((string)null)
            {
                _typeName = typeName;
                _value = value;
            }

            /// <summary>
            /// Returns the value that is stored in this attribute.
            /// </summary>
            public override object Value
            {
                get
                {
                    object result = base.Value;
                    if (result == null)
                    {
                        var tp = Type.GetType(_typeName, true);
                        if (_value != null)
                            result = TypeDescriptor.GetConverter(tp).ConvertFromInvariantString(_value);
                        else
                            result = Activator.CreateInstance(tp);
                        SetValue(result);
                    }
                    return result;
                }
            }
        }
    }
}
