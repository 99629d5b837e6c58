namespace FenraNo.Diagnostics
{
    using System.Collections;
    using System.Linq;

    /// <summary>
    /// Formats the value of one property of an object when the message is written
    /// (enumerable values as their items joined by the separator).
    /// </summary>
    public class SiCMemberFormat
    {
        private readonly object _obj;
        private readonly string _propertyName;
        private readonly string _separator;

        public SiCMemberFormat(object obj, string propertyName, string separator)
        {
            _obj = obj;
            _propertyName = propertyName;
            _separator = separator;
        }

        public override string ToString()
        {
            var value = _obj?.GetType().GetProperty(_propertyName)?.GetValue(_obj, null);
            if (value is IEnumerable items && !(value is string))
                return string.Join(_separator, items.Cast<object>());
            return value?.ToString() ?? "<null>";
        }
    }
}
