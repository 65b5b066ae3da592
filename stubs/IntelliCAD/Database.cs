// 替身：代替 CAD 主程序的图形数据库与布局管理。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Teigha.DatabaseServices
{
    /// <summary>
    /// 内存中的图形：命名对象、布局和打印设置字典，块表，模型空间与一个图纸布局
    /// </summary>
    public class Database : IDisposable
    {
        /// <summary>
        /// 按句柄排列的对象，句柄 0 不用
        /// </summary>
        internal List<DBObject> Objects { get; } = new List<DBObject> { null };

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            NamedObjectsDictionaryId = NewObject(new DBDictionary());
            LayoutDictionaryId = NewObject(new DBDictionary());
            PlotSettingsDictionaryId = NewObject(new DBDictionary());
            BlockTableId = NewObject(new BlockTable());
            CurrentViewportTableRecordId = NewObject(new ViewportTableRecord());
            var blockTable = (BlockTable)BlockTableId.GetObject(OpenMode.ForRead);
            blockTable.Records[BlockTableRecord.ModelSpace] = NewLayout("Model");
            blockTable.Records[BlockTableRecord.PaperSpace] = NewLayout("Layout1");
            CurrentLayoutName = "Model";
        }

        public ObjectId NamedObjectsDictionaryId { get; }

        public ObjectId LayoutDictionaryId { get; }

        public ObjectId PlotSettingsDictionaryId { get; }

        public ObjectId BlockTableId { get; }

        public ObjectId CurrentViewportTableRecordId { get; }

        public ObjectId CurrentSpaceId => ((Layout)LayoutDictionary.GetAt(CurrentLayoutName).GetObject(OpenMode.ForRead)).BlockTableRecordId;

        public Handle Handseed => new Handle(Objects.Count);

        public TransactionManager TransactionManager { get; } = new TransactionManager();

        public ObjectContextManager ObjectContextManager { get; } = new ObjectContextManager();

        public MeasurementValue Measurement => MeasurementValue.Metric;

        private string Filename { get; set; }

        internal string CurrentLayoutName { get; set; }

        internal DBDictionary LayoutDictionary => (DBDictionary)LayoutDictionaryId.GetObject(OpenMode.ForRead);

        private ObjectId NewObject(DBObject obj)
        {
            obj.Register(this);
            return obj.ObjectId;
        }

        /// <summary>
        /// 新布局带自己的块和视口：第 1 号是图纸空间视口，第 2 号是浮动视口
        /// </summary>
        internal ObjectId NewLayout(string name)
        {
            var record = new BlockTableRecord();
            var layout = new Layout { LayoutName = name, BlockTableRecordId = NewObject(record) };
            LayoutDictionary.SetAt(name, layout);
            record.LayoutId = layout.ObjectId;
            if (name != "Model")
            {
                layout.Viewports.Add(NewObject(new Viewport { Number = 1 }));
                layout.Viewports.Add(NewObject(new Viewport { Number = 2 }));
            }
            return layout.BlockTableRecordId;
        }

        public bool TryGetObjectId(Handle handle, out ObjectId id)
        {
            var found = handle.Value > 0 && handle.Value < Objects.Count;
            id = found ? Objects[(int)handle.Value].ObjectId : ObjectId.Null;
            return found;
        }

        /// <summary>
        /// 读入替身格式的文件：每行一个实体，加入模型空间；空文件是空图形
        /// </summary>
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
        {
            Filename = fileName;
            var modelSpace = (BlockTableRecord)((BlockTable)BlockTableId.GetObject(OpenMode.ForRead))[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite);
            foreach (var words in File.ReadAllLines(fileName).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                if (words.Length > 0 && words[0] == "LINE")
                {
                    modelSpace.AppendEntity(Line.Parse(words));
                }
            }
        }

        /// <summary>
        /// 把模型空间中未删除的实体写回读入的文件
        /// </summary>
        public void Save()
        {
            var modelSpace = (BlockTableRecord)((BlockTable)BlockTableId.GetObject(OpenMode.ForRead))[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead);
            File.WriteAllLines(Filename, modelSpace.Entities.Where(id => !id.IsErased)
                .Select(id => ((Entity)id.GetObject(OpenMode.ForRead)).ToText()).Where(t => t != null));
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// 工作图形的布局管理
    /// </summary>
    public class LayoutManager
    {
        public static LayoutManager Current { get; } = new LayoutManager();

        private static Database Db => HostApplicationServices.WorkingDatabase;

        public string CurrentLayout
        {
            get => Db.CurrentLayoutName;
            set
            {
                if (!Db.LayoutDictionary.Contains(value)) throw new ArgumentException("没有此布局: " + value);
                Db.CurrentLayoutName = value;
            }
        }

        public ObjectId GetLayoutId(string name) => Db.LayoutDictionary.Contains(name) ? Db.LayoutDictionary.GetAt(name) : ObjectId.Null;

        public ObjectId CreateLayout(string name)
        {
            if (Db.LayoutDictionary.Contains(name)) throw new ArgumentException("布局已存在: " + name);
            Db.NewLayout(name);
            return GetLayoutId(name);
        }

        /// <summary>
        /// 删除布局；删除的是当前布局时，转到剩下的第一个图纸布局
        /// </summary>
        public void DeleteLayout(string name)
        {
            var id = GetLayoutId(name);
            if (id.IsNull || name == "Model") throw new ArgumentException("不能删除布局: " + name);
            Db.LayoutDictionary.Remove(name);
            id.GetObject(OpenMode.ForWrite).Erase(true);
            if (Db.CurrentLayoutName == name)
            {
                Db.CurrentLayoutName = Db.LayoutDictionary.Keys.Cast<string>().FirstOrDefault(k => k != "Model") ?? "Model";
            }
        }

        public void RenameLayout(string oldName, string newName)
        {
            if (!Db.LayoutDictionary.Contains(oldName) || Db.LayoutDictionary.Contains(newName) || oldName == "Model")
            {
                throw new ArgumentException("不能重命名布局: " + oldName);
            }
            ((Layout)GetLayoutId(oldName).GetObject(OpenMode.ForWrite)).LayoutName = newName;
            Db.LayoutDictionary.Rename(oldName, newName);
            if (Db.CurrentLayoutName == oldName) Db.CurrentLayoutName = newName;
        }
    }
}
