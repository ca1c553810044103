// Stand-in for BestHTTP's forms (BestHTTP.Forms, outside library): fields collected and sent as a JSON object body (RawJsonForm).
using System;
using System.Collections.Generic;
using System.Text;

namespace BestHTTP.Forms
{
    public abstract class HTTPFormBase
    {
        protected readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        public virtual void AddField(string fieldName, string value)
        {
            Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public abstract string ContentType { get; }
        public abstract byte[] GetData();
    }

    public class RawJsonForm : HTTPFormBase
    {
        static readonly System.Text.Json.JsonSerializerOptions s_json = new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public override string ContentType { get { return "application/json"; } }

        public override byte[] GetData()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> f in Fields) d[f.Key] = f.Value;
            return Encoding.UTF8.GetBytes(System.Text.Json.JsonSerializer.Serialize(d, s_json));
        }
    }
}
