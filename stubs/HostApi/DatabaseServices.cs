// Stand-in for the CAD host's Autodesk.AutoCAD.DatabaseServices namespace: an in-memory drawing
// database with its named objects dictionary, transactions and extended records.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum LineWeight
    {
        ByLayer = -1, ByBlock = -2, ByLineWeightDefault = -3,
        LineWeight000 = 0, LineWeight025 = 25, LineWeight050 = 50, LineWeight100 = 100, LineWeight200 = 200,
    }

    public enum OpenMode { ForRead, ForWrite, ForNotify }

    public struct ObjectId
    {
        internal ObjectId(DBObject target) { Target = target; }
        internal DBObject Target { get; }
    }

    public class DBObject : IDisposable
    {
        public ObjectId ObjectId { get; internal set; }
        public void Dispose() { }
    }

    public class DBDictionary : DBObject
    {
        private readonly Dictionary<string, DBObject> entries = new Dictionary<string, DBObject>(StringComparer.OrdinalIgnoreCase);

        public bool Contains(string entryName) => entries.ContainsKey(entryName);

        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            newValue.ObjectId = new ObjectId(newValue);
            entries[searchKey] = newValue;
            return newValue.ObjectId;
        }

        public ObjectId GetAt(string entryName) => entries[entryName].ObjectId;
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
    }

    public class ResultBuffer : IDisposable, IEnumerable<TypedValue>
    {
        private readonly List<TypedValue> values = new List<TypedValue>();

        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
        public void Add(TypedValue value) => values.Add(value);
        public void Dispose() { }
        public IEnumerator<TypedValue> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Database
    {
        private readonly DBDictionary namedObjects = new DBDictionary();

        public Database() { namedObjects.ObjectId = new ObjectId(namedObjects); }

        public string Filename { get; internal set; } = "";
        public ObjectId NamedObjectsDictionaryId => namedObjects.ObjectId;
        public TransactionManager TransactionManager { get; } = new TransactionManager();
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }

    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.Target;
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        public void Commit() { }
        public void Dispose() { }
    }
}
