// Stand-in for SmartFox 1.x's SmartFoxClientAPI.Data.SFSObject: the key/value object that the server
// may send (onObjectReceived). Numbers arrive as double, nested objects as SFSObject.
using System.Collections;

namespace SmartFoxClientAPI.Data
{
    public class SFSObject
    {
        private readonly Hashtable _data = new Hashtable();

        public void Put(object key, object value) => _data[key] = value;
        public object Get(object key) => _data[key];
        public string GetString(object key) => _data[key] as string;
        public double GetNumber(object key) => _data[key] is double d ? d : 0;
        public bool GetBool(object key) => _data[key] is bool b && b;
        public SFSObject GetObj(object key) => _data[key] as SFSObject;
        public ICollection Keys() => new ArrayList(_data.Keys);
        public int Size() => _data.Count;

        public override string ToString() => "SFSObject (" + _data.Count + " keys)";
    }
}
