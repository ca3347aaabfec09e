// Stand-in for Unity's LayerMask: a 32-bit layer mask (JSON as a plain int) and the project's layer name table.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    [Serializable]
    [JsonConverter(typeof(LayerMaskJsonConverter))]
    public struct LayerMask
    {
        static readonly string[] s_LayerNames = BuildLayerNames();

        public int m_Mask;

        static string[] BuildLayerNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "Player";
            names[9] = "Enemy";
            names[10] = "Ground";
            names[11] = "CompanionAI";
            return names;
        }

        [JsonIgnore]
        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < s_LayerNames.Length; i++)
                if (s_LayerNames[i] != null && s_LayerNames[i] == layerName)
                    return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
                throw new ArgumentNullException("layerNames");
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                    mask |= 1 << layer;
            }
            return mask;
        }

        public override string ToString() { return m_Mask.ToString(); }
    }

    // Reads a LayerMask from a plain number (or an object with m_Mask/value), writes it as a number.
    public class LayerMaskJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) { return objectType == typeof(LayerMask); }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return objectType == typeof(LayerMask) ? (object)new LayerMask() : null;
            if (reader.TokenType == JsonToken.StartObject)
            {
                JObject obj = JObject.Load(reader);
                JToken token = obj["m_Mask"] ?? obj["value"];
                return (LayerMask)(token != null ? token.Value<int>() : 0);
            }
            return (LayerMask)Convert.ToInt32(reader.Value);
        }

        public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            writer.WriteValue(((LayerMask)value).m_Mask);
        }
    }
}
