/*
 * Stand-in for GameSparks' GameSparks.Core.GSData: a JSON object as the backend sends it.
 * JSON booleans are kept as bool, integers as long, other numbers as double, objects as GSData,
 * arrays as List<object>. The typed getters answer null for a missing key. ToJson writes it back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameSparks.Core
{
    public class GSData
    {
        #region Private Fields

        private IDictionary<string, object> m_Data;

        #endregion

        #region Public Methods

        public GSData() : this(new Dictionary<string, object>())
        {
        }

        public GSData(IDictionary<string, object> _Data)
        {
            m_Data = _Data;
        }

        public IDictionary<string, object> BaseData
        {
            get { return m_Data; }
        }

        public bool ContainsKey(string _Name)
        {
            return m_Data.ContainsKey(_Name);
        }

        public string GetString(string _Name)
        {
            return Get(_Name) as string;
        }

        public int? GetInt(string _Name)
        {
            long? Value = GetLong(_Name);
            return (Value == null) ? (int?)null : (int)Value.Value;
        }

        public long? GetLong(string _Name)
        {
            object Value = Get(_Name);
            if (Value is long)
            {
                return (long)Value;
            }
            if (Value is double)
            {
                return (long)(double)Value;
            }
            return null;
        }

        public bool? GetBoolean(string _Name)
        {
            object Value = Get(_Name);
            return (Value is bool) ? (bool)Value : (bool?)null;
        }

        public List<float> GetFloatList(string _Name)
        {
            List<object> Values = Get(_Name) as List<object>;
            return (Values == null) ? null : Values.Select(x => (x is long) ? (float)(long)x : (float)(double)x).ToList();
        }

        public GSData GetGSData(string _Name)
        {
            return Get(_Name) as GSData;
        }

        public List<GSData> GetGSDataList(string _Name)
        {
            List<object> Values = Get(_Name) as List<object>;
            return (Values == null) ? null : Values.OfType<GSData>().ToList();
        }

        #endregion

        #region Internal Methods

        internal static GSData Parse(string _Json)
        {
            using (JsonDocument Document = JsonDocument.Parse(_Json))
            {
                return (GSData)FromJson(Document.RootElement);
            }
        }

        internal string ToJson()
        {
            return JsonSerializer.Serialize(ToPlain(this), new JsonSerializerOptions { WriteIndented = true });
        }

        #endregion

        #region Private Methods

        private object Get(string _Name)
        {
            object Value;
            return m_Data.TryGetValue(_Name, out Value) ? Value : null;
        }

        private static object ToPlain(object _Value)
        {
            GSData Data = _Value as GSData;
            if (Data != null)
            {
                return Data.BaseData.ToDictionary(x => x.Key, x => ToPlain(x.Value));
            }
            List<object> Values = _Value as List<object>;
            return (Values == null) ? _Value : Values.Select(ToPlain).ToList();
        }

        private static object FromJson(JsonElement _Element)
        {
            switch (_Element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> Fields = new Dictionary<string, object>();
                    foreach (JsonProperty Property in _Element.EnumerateObject())
                    {
                        Fields[Property.Name] = FromJson(Property.Value);
                    }
                    return new GSData(Fields);

                case JsonValueKind.Array:
                    return _Element.EnumerateArray().Select(FromJson).ToList();

                case JsonValueKind.String:
                    return _Element.GetString();

                case JsonValueKind.Number:
                    long Integer;
                    return _Element.TryGetInt64(out Integer) ? (object)Integer : _Element.GetDouble();

                case JsonValueKind.True:
                    return true;

                case JsonValueKind.False:
                    return false;
            }
            return null;
        }

        #endregion
    }
}
