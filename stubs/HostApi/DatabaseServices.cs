// Stand-in for the CAD host's Autodesk.AutoCAD.DatabaseServices namespace: an in-memory drawing
// database with its named objects dictionary, its layouts (Model and Layout1 to start with) and
// their manager, its layers and point clouds, named views, transactions and extended records.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum LineWeight
    {
        ByLayer = -1, ByBlock = -2, ByLineWeightDefault = -3,
    }

    public enum OpenMode { ForRead, ForWrite }

    public enum UnitType { Unitless, Distance, Angle, Area, Volume }

    public enum ReservedStringEnumType { ByLayer, ByBlock, Model }

    // A layer; its colour and whether it is frozen or off.
    public class LayerTableRecord : DBObject
    {
        public Colors.Color Color { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7);
        public bool IsFrozen { get; set; }
        public bool IsOff { get; set; }
        public bool IsLocked { get; set; }
        public bool IsErased { get; set; }
        public bool IsDependent { get; set; }
    }

    // The layers of a drawing, by name.
    public class LayerTable : DBObject
    {
        internal readonly DBDictionary Records = new DBDictionary();
        public bool Has(string name) => Records.Contains(name);
        public ObjectId this[string name] => Records.GetAt(name);
    }

    public class Hatch : DBObject
    {
    }

    public enum PointCloudStylizationType { TrueColor, SingleColor, NormalRamp, IntensityRamp, HeightRamp, ClassificationRamp }

    // The host's point cloud engine.
    public static class PointCloud
    {
        public static void RegenPointClouds() { }
    }

    public enum PointCloudProperty { Normal, Intensity, Classification, ClassRGB }

    public enum PropertyState { NotApplicable, Applicable }

    // A point cloud; which optional properties its points carry, its scans and regions by name,
    // and which of them are shown.
    public class PointCloudEx : DBObject
    {
        private readonly HashSet<string> hidden = new HashSet<string>();
        public System.Collections.Generic.HashSet<PointCloudProperty> Properties { get; } = new System.Collections.Generic.HashSet<PointCloudProperty>();
        public PropertyState HasProperty(PointCloudProperty property) => Properties.Contains(property) ? PropertyState.Applicable : PropertyState.NotApplicable;
        public string Name { get; set; }
        public List<string> Scans { get; } = new List<string>();
        public List<string> Regions { get; } = new List<string>();
        public bool IsVisible(string name) => !hidden.Contains(name);
        public void SetVisibility(string name, bool visible) { if (visible) hidden.Remove(name); else hidden.Add(name); }
        // Shows only the one scan or region; Restore shows all of them again.
        public void Isolate(string name) { Restore(); foreach (string other in Scans.Concat(Regions)) if (other != name) hidden.Add(other); }
        public void Restore() => hidden.Clear();
        public void Rename(string oldName, string newName)
        {
            foreach (List<string> names in new[] { Scans, Regions }) { int i = names.IndexOf(oldName); if (i >= 0) names[i] = newName; }
        }
        public void RemoveRegion(string name) => Regions.Remove(name);
    }

    public struct ObjectId
    {
        internal ObjectId(DBObject target) { Target = target; }
        internal DBObject Target { get; }
        public static ObjectId Null => new ObjectId();
        public bool IsNull => Target == null;
        public bool IsValid => Target != null;
        /// <summary>
        /// The mode is ignored and the object itself comes back.
        /// </summary>
        public DBObject Open(OpenMode mode) => Target;
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(ObjectId value) { Value = value; }
        public ObjectId Value { get; }
    }

    public class Layout : DBObject
    {
        public string LayoutName { get; set; }
        public int TabOrder { get; set; }
        public bool TabSelected { get; set; }
        public bool ModelType => TabOrder == 0;
        public System.Drawing.Bitmap Thumbnail { get; set; }
    }

    // The layouts of the active drawing, by name; a layout is not renamed to a name another has.
    public class LayoutManager
    {
        public static LayoutManager Current { get; } = new LayoutManager();

        public string CurrentLayout { get; set; } = "Model";

        public event EventHandler LayoutCreated;
        public event EventHandler LayoutRemoved;
        public event EventHandler LayoutRenamed;

        public void RenameLayout(string oldName, string newName)
        {
            Database db = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
            if (db == null || !db.Layouts.Contains(oldName)) throw new Runtime.Exception("eKeyNotFound");
            if (db.Layouts.Contains(newName) && !string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase)) throw new Runtime.Exception("eDuplicateKey");
            var layout = (Layout)db.Layouts.GetAt(oldName).Target;
            db.Layouts.Remove(oldName);
            layout.LayoutName = newName;
            db.Layouts.SetAt(newName, layout);
            if (string.Equals(CurrentLayout, oldName, StringComparison.OrdinalIgnoreCase)) CurrentLayout = newName;
            LayoutRenamed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DBObject : IDisposable
    {
        public ObjectId ObjectId { get; internal set; }
        public ObjectId LayerId { get; set; }
        public void Close() { }
        public void Dispose() { }
    }

    // A named view; ShowMotion's sequences and shots are views with a category and a thumbnail.
    public class ViewTableRecord : DBObject
    {
        public string Name { get; set; }
        public string CategoryName { get; set; } = "";
        public System.Drawing.Bitmap Thumbnail { get; set; }
    }

    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        private readonly Dictionary<string, DBObject> entries = new Dictionary<string, DBObject>(StringComparer.OrdinalIgnoreCase);

        public bool Contains(string entryName) => entries.ContainsKey(entryName);

        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            newValue.ObjectId = new ObjectId(newValue);
            entries[searchKey] = newValue;
            return newValue.ObjectId;
        }

        /// <summary>
        /// A missing name throws KeyNotFoundException here, not the host's Runtime.Exception with
        /// eKeyNotFound. The LayerTable indexer goes through this and behaves the same.
        /// </summary>
        public ObjectId GetAt(string entryName) => entries[entryName].ObjectId;

        public void Remove(string entryName) => entries.Remove(entryName);

        public IEnumerator<DBDictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<string, DBObject> entry in entries) yield return new DBDictionaryEntry(entry.Value.ObjectId);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public struct TypedValue
    {
        /// <summary>
        /// The type code is dropped here, so a TypedValue keeps no TypeCode, unlike the host's,
        /// which carries one.
        /// </summary>
        public TypedValue(int typeCode, object value) { Value = value; }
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
        internal readonly DBDictionary Layouts = new DBDictionary();
        private readonly LayerTable layers = new LayerTable();

        public Database()
        {
            namedObjects.ObjectId = new ObjectId(namedObjects);
            Layouts.ObjectId = new ObjectId(Layouts);
            Layouts.SetAt("Model", new Layout { LayoutName = "Model", TabOrder = 0, TabSelected = true });
            Layouts.SetAt("Layout1", new Layout { LayoutName = "Layout1", TabOrder = 1 });
            layers.ObjectId = new ObjectId(layers);
            Clayer = layers.Records.SetAt("0", new LayerTableRecord());
        }

        public ObjectId LayerTableId => layers.ObjectId;

        // The drawing's point clouds: one with two scans and a region to start with.
        public List<PointCloudEx> PointClouds { get; } = new List<PointCloudEx> { new PointCloudEx { Name = "PointCloud1", Scans = { "Scan1", "Scan2" }, Regions = { "Region1" } } };
        public ObjectId Clayer { get; set; }
        public Colors.Color Cecolor { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByLayer, 256);

        public string Filename { get; internal set; } = "";
        public System.Drawing.Bitmap ThumbnailBitmap { get; set; }
        public ObjectId NamedObjectsDictionaryId => namedObjects.ObjectId;
        public ObjectId LayoutDictionaryId => Layouts.ObjectId;
        public TransactionManager TransactionManager { get; } = new TransactionManager();
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
        public OpenCloseTransaction StartOpenCloseTransaction() => new OpenCloseTransaction();
    }

    public class OpenCloseTransaction : Transaction
    {
    }

    public class Transaction : IDisposable
    {
        /// <summary>
        /// The mode is ignored: an object opened for read can be changed here, where the host
        /// refuses writes to it.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.Target;
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        /// <summary>
        /// Commit and Dispose do nothing, so changes made in a transaction that is disposed without
        /// Commit stay in place. The host aborts such a transaction and undoes them.
        /// </summary>
        public void Commit() { }
        public void Dispose() { }
    }
}
