// 替身：代替 CAD 主程序的图形数据库。对象保存在内存中；文件是替身自己的文本格式（每行一个实体），不是 DWG。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using Teigha.Geometry;
using Teigha.Runtime;

namespace Teigha.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite,
        ForNotify
    }

    public enum FileOpenMode
    {
        OpenForReadAndReadShare,
        OpenForReadAndWriteNoShare,
        OpenForReadAndAllShare
    }

    public enum MeasurementValue
    {
        English,
        Metric
    }

    public struct Handle
    {
        public Handle(long value)
        {
            Value = value;
        }

        public long Value { get; }
    }

    /// <summary>
    /// 对象标识；可由 OldIdPtr 的数值重建
    /// </summary>
    public struct ObjectId
    {
        internal static readonly Dictionary<long, DBObject> Objects = new Dictionary<long, DBObject>();
        private static long _next = 0x10000;
        private readonly long _id;

        public ObjectId(IntPtr id)
        {
            _id = id.ToInt64();
        }

        public static ObjectId Null => new ObjectId(IntPtr.Zero);

        public IntPtr OldIdPtr => new IntPtr(_id);

        public bool IsNull => _id == 0;

        public bool IsErased => Objects.TryGetValue(_id, out var obj) && obj.IsErased;

        internal static ObjectId Register(DBObject obj)
        {
            var id = new ObjectId(new IntPtr(++_next));
            Objects[id._id] = obj;
            return id;
        }

        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);

        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            if (!Objects.TryGetValue(_id, out var obj)) throw new InvalidOperationException("eNullObjectId");
            if (obj.IsErased && !openErased) throw new InvalidOperationException("eWasErased");
            return obj;
        }

        public static bool operator ==(ObjectId a, ObjectId b) => a._id == b._id;

        public static bool operator !=(ObjectId a, ObjectId b) => a._id != b._id;

        public override bool Equals(object obj) => obj is ObjectId id && id._id == _id;

        public override int GetHashCode() => _id.GetHashCode();
    }

    public class ObjectIdCollection : List<ObjectId>
    {
    }

    public class DBObject : IDisposable
    {
        public ObjectId ObjectId { get; private set; }

        public Database Database { get; private set; }

        public bool IsErased { get; private set; }

        internal virtual string ClassName => "AcDb" + GetType().Name;

        internal void Register(Database db)
        {
            if (Database != null) return;
            Database = db;
            db.Objects.Add(this);
            ObjectId = ObjectId.Register(this);
        }

        public RXClass GetRXClass() => new RXClass(ClassName);

        public void UpgradeOpen()
        {
        }

        public void DowngradeOpen()
        {
        }

        public void Erase(bool erasing) => IsErased = erasing;

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// 按名称保存对象的字典，名称按加入顺序排列
    /// </summary>
    public class DBDictionary : DBObject, IDictionary
    {
        private readonly OrderedDictionary _entries = new OrderedDictionary();

        public ObjectId SetAt(string key, DBObject value)
        {
            value.Register(Database);
            _entries[key] = value;
            return value.ObjectId;
        }

        public ObjectId GetAt(string key) => ((DBObject)_entries[key]).ObjectId;

        public bool Contains(string key) => _entries.Contains(key);

        public int Count => _entries.Count;

        public ICollection Keys
        {
            get
            {
                var keys = new StringCollection();
                foreach (string key in _entries.Keys) keys.Add(key);
                return keys;
            }
        }

        internal void Rename(string oldKey, string newKey)
        {
            var index = _entries.Keys.Cast<string>().ToList().IndexOf(oldKey);
            var value = _entries[oldKey];
            _entries.RemoveAt(index);
            _entries.Insert(index, newKey, value);
        }

        public void Add(object key, object value) => SetAt((string)key, (DBObject)value);

        public void Remove(object key) => _entries.Remove(key);

        bool IDictionary.Contains(object key) => _entries.Contains(key);

        object IDictionary.this[object key]
        {
            get => GetAt((string)key);
            set => SetAt((string)key, (DBObject)value);
        }

        ICollection IDictionary.Values => _entries.Values;

        bool IDictionary.IsFixedSize => false;

        bool IDictionary.IsReadOnly => false;

        void IDictionary.Clear() => _entries.Clear();

        IDictionaryEnumerator IDictionary.GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _entries.GetEnumerator();

        void ICollection.CopyTo(Array array, int index) => _entries.CopyTo(array, index);

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => this;
    }

    public struct TypedValue
    {
        public TypedValue(short typeCode, object value)
        {
            TypeCode = typeCode;
            Value = value;
        }

        public short TypeCode { get; }

        public object Value { get; }
    }

    public class ResultBuffer : IEnumerable
    {
        private readonly List<TypedValue> _values = new List<TypedValue>();

        public void Add(TypedValue value) => _values.Add(value);

        public TypedValue[] AsArray() => _values.ToArray();

        public IEnumerator GetEnumerator() => _values.GetEnumerator();
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public class TextStyleTableRecord : DBObject
    {
        public string Name { get; set; }

        public string FileName { get; set; }

        public string BigFontFileName { get; set; } = "";
    }

    public class Entity : DBObject
    {
        public int ColorIndex { get; set; } = 256;

        /// <summary>
        /// 替身不计算几何范围，给出空范围
        /// </summary>
        public Extents3d GeometricExtents => new Extents3d();

        /// <summary>
        /// 替身文件格式中的一行；不能保存的实体为 null
        /// </summary>
        internal virtual string ToText() => null;
    }

    public class Line : Entity
    {
        public Line(Point3d startPoint, Point3d endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point3d StartPoint { get; set; }

        public Point3d EndPoint { get; set; }

        internal override string ToText() => string.Format(CultureInfo.InvariantCulture, "LINE {0} {1} {2} {3} {4} {5} {6}",
            StartPoint.X, StartPoint.Y, StartPoint.Z, EndPoint.X, EndPoint.Y, EndPoint.Z, ColorIndex);

        internal static Line Parse(string[] words)
        {
            var v = words.Skip(1).Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToArray();
            return new Line(new Point3d(v[0], v[1], v[2]), new Point3d(v[3], v[4], v[5])) { ColorIndex = (int)v[6] };
        }
    }

    public class MText : Entity
    {
        public ObjectId TextStyleId { get; set; }
    }

    public class DBText : Entity
    {
        internal override string ClassName => "AcDbText";

        public ObjectId TextStyleId { get; set; }
    }

    public class BlockTable : DBObject
    {
        internal Dictionary<string, ObjectId> Records { get; } = new Dictionary<string, ObjectId>();

        public ObjectId this[string name] => Records[name];
    }

    public class BlockTableRecord : DBObject
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        internal ObjectIdCollection Entities { get; } = new ObjectIdCollection();

        public ObjectId LayoutId { get; internal set; }

        public ObjectId AppendEntity(Entity entity)
        {
            entity.Register(Database);
            Entities.Add(entity.ObjectId);
            return entity.ObjectId;
        }
    }

    public class Layout : DBObject
    {
        internal ObjectIdCollection Viewports { get; } = new ObjectIdCollection();

        public string LayoutName { get; internal set; }

        public ObjectId BlockTableRecordId { get; internal set; }

        public Extents3d Extents => new Extents3d();

        /// <summary>
        /// 第 0 个是图纸空间视口，其后是浮动视口
        /// </summary>
        public ObjectIdCollection GetViewports()
        {
            var ids = new ObjectIdCollection();
            ids.AddRange(Viewports.Where(id => !id.IsErased));
            return ids;
        }
    }

    public class Viewport : Entity
    {
        public int Number { get; internal set; }

        public bool GridOn { get; set; }

        public bool UcsFollowModeOn { get; set; }

        public AnnotationScale AnnotationScale { get; set; }

        public double CustomScale { get; set; } = 1;

        public Point3d UcsOrigin { get; private set; }

        public void SetUcs(Point3d origin, Vector3d xAxis, Vector3d yAxis) => UcsOrigin = origin;
    }

    public class ViewportTableRecord : DBObject
    {
    }

    public struct Extents3d
    {
        public Point3d MinPoint { get; private set; }

        public Point3d MaxPoint { get; private set; }

        public void AddExtents(Extents3d src)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, src.MinPoint.X), Math.Min(MinPoint.Y, src.MinPoint.Y), Math.Min(MinPoint.Z, src.MinPoint.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, src.MaxPoint.X), Math.Max(MaxPoint.Y, src.MaxPoint.Y), Math.Max(MaxPoint.Z, src.MaxPoint.Z));
        }

        public void TransformBy(Matrix3d matrix)
        {
        }
    }

    public class ObjectContext
    {
        public string Name { get; internal set; }
    }

    public class AnnotationScale : ObjectContext
    {
        public double Scale { get; internal set; }
    }

    public class ObjectContextManager
    {
        public ObjectContextCollection GetContextCollection(string name) => new ObjectContextCollection();
    }

    /// <summary>
    /// 注释比例集合：按名称“图纸单位:图形单位”给出比例
    /// </summary>
    public class ObjectContextCollection
    {
        public ObjectContext GetContext(string name)
        {
            var units = name.Split(':');
            if (units.Length != 2 || !double.TryParse(units[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var paper)
                || !double.TryParse(units[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var drawing) || drawing == 0)
            {
                return null;
            }
            return new AnnotationScale { Name = name, Scale = paper / drawing };
        }
    }

    public static class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }
    }

    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => id.GetObject(mode, openErased);

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
        }

        public void Commit()
        {
        }

        public void Dispose()
        {
        }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();

        public Transaction StartOpenCloseTransaction() => new Transaction();
    }
}
