/*
 * Keeps a component library in a SQLite file under the application's Library folder and connects
 * it to the manager window and the host drawing code through two static events. ShowLibManager
 * records the class type and opens the window. That type then filters class queries and is written
 * into new classes, and the window it creates is the one AddLibrary and AddLibraryAtion use.
 * Adding an item is a round trip: AddLibrary hides the window and raises LibraryAddEventHander,
 * and AddLibraryAtion takes the result back, either reshowing the window or saving a new item.
 * Each database method opens its own short-lived connection and runs Dapper queries on it.
 */
using BIMLib.Common;
using BIMLib.Models;
using BIMLib.Windows;
using Dapper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media.Imaging;
using Teigha.DatabaseServices;

namespace BIMLib.Modules
{
    public static class Library
    {
        /// <summary>
        /// Built once from the application base folder, so the database is Library\Library.db
        /// beside the executable whatever the working directory is.
        /// </summary>
        private static string m_datasource = @"Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "Library\\Library.db";
        /// <summary>
        /// Assigned only in ShowLibManager. AddLibrary and AddLibraryAtion dereference it, so they
        /// need a manager window to have been shown first.
        /// </summary>
        private static WindowLibManager winLibManager;
        /// <summary>
        /// Class type from the last ShowLibManager call, 0 until then. GetLibraryClassList filters
        /// on it and NewLibraryClass writes it into new rows.
        /// </summary>
        private static int m_type = 0;

        #region 事件
        public static event LibraryAddEventHander LibraryAddEventHander;
        public static event LibraryActionEventHander LibraryActionEventHander;
        #endregion
        public static void ShowLibManager(int type)
        {            
            // The type is stored before the window is built, so any class query the new window
            // makes already uses it.
            m_type = type;
            winLibManager = new WindowLibManager(type);
            DialogHelper.ShowDialog(winLibManager);
        }
        /// <summary>
        /// 获取构件列表
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<LibraryModel> GetLibraryList()
        {
            using (var conn = new SQLiteConnection(m_datasource))
            {
                conn.Open();
                // The inner join drops any item whose ClassId matches no T_CLASS row and adds that
                // class's StyleType to each item.
                string sql = @"
						select T_LIBRARY.*,T_CLASS.StyleType from T_LIBRARY inner join T_CLASS on T_LIBRARY.ClassId = T_CLASS.Id
					";
                ObservableCollection<LibraryModel> library = new ObservableCollection<LibraryModel>(conn.Query<LibraryModel>(sql).ToList());
                return library;
            }
        }
        /// <summary>
        /// 获取构件类别
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<LibraryClassModel> GetLibraryClassList()
        {
            using (var conn = new SQLiteConnection(m_datasource))
            {
                conn.Open();
                string sql = @"
						select * from T_CLASS  where type = @m_type order by OrderIndex
					";
                // Flat list of the current type's classes in OrderIndex order; the tree builder
                // keeps that order among siblings because it filters without re-sorting.
                ObservableCollection<LibraryClassModel> libraryClass = new ObservableCollection<LibraryClassModel>(conn.Query<LibraryClassModel>(sql,new { m_type = m_type }).ToList());
                string sql1 = @"
						with recursive digui as 
						(
							SELECT * from T_CLASS where Id = 'aa'
							UNION ALL
							SELECT T_CLASS.* from digui JOIN T_CLASS ON T_CLASS.ParentID = digui.Id 
						)
						select * from digui
					";

                List<LibraryClassModel> classes = conn.Query<LibraryClassModel>(sql1).ToList();
                return GenTreeLibraryClass(libraryClass);
            }
        }
        /// <summary>
        /// 新建构件类别
        /// </summary>
        /// <param name="parentID"></param>
        /// <param name="styleType"></param>
        /// <returns></returns>
        public static LibraryClassModel NewLibraryClass(string parentID,int styleType)
        {
            // The new class gets a fresh GUID, the default title and CanDelete true, and takes the
            // type of the open manager. The same object is returned so the caller can place it in
            // its tree.
            LibraryClassModel newLibraryClass = new LibraryClassModel()
            {
                Id = Guid.NewGuid().ToString(),
                ParentID = parentID,
                StyleType = styleType,
                Title = "新类别",
                CanDelete = true,
                Type = m_type
            };
            

            using (var conn = new SQLiteConnection(m_datasource))
            {
                string sql = @"
						insert into T_CLASS (Id,ParentID,Title,Type,StyleType,CanDelete)
						values(@Id,@ParentID,@Title,@Type,@StyleType,@CanDelete)
					";
                // Dapper binds each @name in the statement to the property of the same name on
                // newLibraryClass.
                conn.Execute(sql, newLibraryClass);
            }
            return newLibraryClass;
        }
        /// <summary>
        /// 新建构件
        /// </summary>
        /// <param name="newLibraryModel"></param>
        public static void NewLibraryItem(LibraryModel newLibraryModel)
        {
            using (var conn = new SQLiteConnection(m_datasource))
            {
                string sql = @"
						insert into T_LIBRARY (Id,ClassID,Name,Description,FileName,ObjectName,Image)
						values(@Id,@ClassID,@Name,@Description,@FileName,@ObjectName,@Image)
					";                
                // Writes all seven columns, including FileName and ObjectName. The Id must already
                // be set by the caller, as AddLibraryAtion does with a new GUID.
                conn.Execute(sql, newLibraryModel);
            }            
        }
        /// <summary>
        /// 删除构件类
        /// </summary>
        /// <param name="id"></param>
        public static void DeleteLibraryClass(string id)
        {
            using (var conn = new SQLiteConnection(m_datasource))
            {
                string sql = @"
						delete from T_CLASS where Id = @id
					";
                conn.Execute(sql, new { id = id});
            }
        }
        /// <summary>
        /// 删除构件
        /// </summary>
        /// <param name="id"></param>
        public static void DeleteLibrary(string id)
        {
            using (var conn = new SQLiteConnection(m_datasource))
            {
                string sql = @"
						delete from T_LIBRARY where Id = @id
					";
                conn.Execute(sql, new { id = id });
            }
        }
        /// <summary>
        /// 重命名
        /// </summary>
        public static void ReClassName(string id,string title)
        {
            using (var conn = new SQLiteConnection(m_datasource))
            {
                string sql = @"
						update T_CLASS set Title = @title where Id = @id
					";
                conn.Execute(sql, new {title = title, id = id });
            }
        }

        public static LibraryModel GetLibraryById(string id)
        {
            using (var conn = new SQLiteConnection(m_datasource))
            {
                conn.Open();
                string sql = @"
						select * from T_LIBRARY where Id = @Id
					";
                // SingleOrDefault gives null when no row has this Id and throws when more than one
                // does.
                return conn.Query<LibraryModel>(sql,new {Id=id}).ToList().SingleOrDefault();
            }
        }

        public static LibraryModel GetLibraryByObjectName(string name)
        {
            using (var conn = new SQLiteConnection(m_datasource))
            {
                conn.Open();
                string sql = @"
						select * from T_LIBRARY where ObjectName = @Name
					";
                // Same lookup by ObjectName: null when no item has the name, an exception when two
                // items share it.
                return conn.Query<LibraryModel>(sql, new { Name = name }).ToList().SingleOrDefault();
            }
        }

        public static void SaveLibrary(LibraryModel library)
        {
            using (var conn = new SQLiteConnection(m_datasource))
            {
                string sql = @"
						insert into T_LIBRARY (Id,ClassID,Name,Image)
						values(@Id,@ClassID,@Name,@Image)
					";
                // Inserts only Id, ClassID, Name and Image. FileName, ObjectName and Description
                // are not written, unlike in NewLibraryItem.
                conn.Execute(sql, library);
            }
        }

        /// <summary>
        /// 整理构件为树结构
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private static ObservableCollection<LibraryClassModel> GenTreeLibraryClass(ObservableCollection<LibraryClassModel> list)
        {
            // Roots are classes with a null ParentID; a class whose parent is missing from the
            // filtered list is never placed in the tree.
            ObservableCollection<LibraryClassModel> root = new ObservableCollection<LibraryClassModel>(list.Where(node => node.ParentID == null).ToList());// 根节点
            // Example: A (no parent), B (parent A) and C (parent B) give a root list [A] with
            // A.Children = [B] and B.Children = [C].
            return SortTreeLibraryClass(list, root);
        }

        /// <summary>
        /// Depth-first search that checks a node before its children and returns the first match.
        /// It returns null when no node in the tree has the Id.
        /// </summary>
        public static LibraryClassModel GetLibraryClassById(ObservableCollection<LibraryClassModel> list, string Id)
        {
            foreach (var item in list)
            {
                if (item.Id == Id)
                {
                    return item;
                }
                if (item.Children != null && item.Children.Count > 0)
                {
                    var found = GetLibraryClassById(item.Children, Id);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }     
            return null;
        }
        ///排序树节点
        private static ObservableCollection<LibraryClassModel> SortTreeLibraryClass(ObservableCollection<LibraryClassModel> nodes, ObservableCollection<LibraryClassModel> root)
        {
            // Each level rescans the whole flat list for its children. Every node, leaves
            // included, ends with a non-null Children collection, which is empty for a leaf.
            for (int i = 0; i < root.Count; i++)
            {
                var childs = new ObservableCollection<LibraryClassModel>(nodes.Where(node => node.ParentID == root[i].Id).ToList());
                SortTreeLibraryClass(nodes, childs);
                root[i].Children = childs;
            }
            return root;

        }

        /// <summary>
        /// BitmapImage转byte[]
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public static byte[] ToByteArray(BitmapImage bmp)
        {
            // Stays null when the image has no StreamSource or that stream is empty; any read
            // failure returns null as well. So only images loaded from a stream can be converted.
            byte[] buffer = null;
            try
            {
                Stream stream = bmp.StreamSource;
                if (stream != null && stream.Length > 0)
                {
                    // Rewinds the stream so it is read in full regardless of where its position
                    // was left.
                    stream.Position = 0;
                    using (BinaryReader br = new BinaryReader(stream))
                    {
                        // The Int32 cast limits a single read to streams shorter than 2 GB.
                        buffer = br.ReadBytes((Int32)stream.Length);
                    }
                }
            }
            catch
            {
                return null;
            }
            return buffer;
        }
        /// <summary>
        /// byte[]转BitmapImage
        /// </summary>
        /// <param name="byteArray"></param>
        /// <returns></returns>
        public static BitmapImage ToImage(byte[] byteArray)
        {
            // A null array, which the MemoryStream constructor rejects, or bytes that can't be
            // decoded end in the catch and give null instead of an exception.
            BitmapImage image = null;
            try
            {
                image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = new MemoryStream(byteArray);
                image.EndInit();
            }
            catch
            {
                return null;
            }
            return image;
        }
        /// <summary>
        /// 调用构件动作
        /// </summary>
        /// <param name="styleType"></param>
        /// <param name="styleName"></param>
        /// <param name="dwgFileName"></param>
        public static void LibraryAction(int styleType, string styleName, string dwgFileName)
        {
            // Records keep only the file name, and it is joined here to the Library folder, so the
            // event handler receives a full path.
            string targetFileName = AppDomain.CurrentDomain.BaseDirectory + @"Library\" + dwgFileName;

            LibraryActionEventHander?.Invoke(styleType, styleName, targetFileName);
        }
        /// <summary>
        /// 添加构建    
        /// </summary>
        /// <param name="type"></param>
        public static void AddLibrary(int type)
        {            
            // The window is hidden rather than closed, so AddLibraryAtion can show the same
            // instance again with its selected class and item list.
            winLibManager.Hide();         
            LibraryAddEventHander?.Invoke(type);
        }
        /// <summary>
        /// 添加构建动作
        /// </summary>
        /// <param name="state"></param>
        /// <param name="sldFileName"></param>
        /// <param name="objectName"></param>
        /// <param name="dwgFileName"></param>
        public static void AddLibraryAtion(int state, string sldFileName, string objectName,string dwgFileName)
        {
            // State 0 means the add was abandoned; the window is only shown again.
            if (state == 0)
            {
                winLibManager.Visibility = Visibility.Visible;
                return;
            }
            // Keeps just the file name, which LibraryAction later joins to the Library folder.
            string fileName = new FileInfo(dwgFileName).Name;
            SlideObject slideObject = new SlideObject(sldFileName);
            // The item goes into the class currently selected in the manager, and the object name
            // is used as both Name and ObjectName. The slide is rendered at 120 by 120, and Image
            // is null if the bytes can't be read.
            LibraryModel newLibraryModel = new LibraryModel()
            {                
                Name = objectName,
                Id = Guid.NewGuid().ToString(),
                ClassID = winLibManager.CurrentClassId,
                FileName = fileName,
                ObjectName = objectName,
                Image = ToByteArray(slideObject.Export(120, 120))
            };
            WindowObjectProperty wObjectProperty = new WindowObjectProperty(newLibraryModel);
            DialogHelper.ShowDialog(wObjectProperty);
            // Only the literal "cancel" aborts, showing the manager again; any other result saves
            // the item and adds it to the open list.
            if(wObjectProperty.Result == "cancel")
            {
                winLibManager.Visibility = Visibility.Visible;
                return;
            }
            // The row is written before the item is added to the window's list, so the list only
            // gains items whose insert returned without an exception.
            NewLibraryItem(newLibraryModel);
            winLibManager.LibraryList.Add(newLibraryModel);
            winLibManager.Visibility = Visibility.Visible;          
        }

        public static string GetLibraryDwgFileName()
        {
            // Size threshold of 1024 * 1024 * 8 = 8,388,608 bytes.
            long bufferSize = 1024 * 1024 * 8;
            string dirPath = AppDomain.CurrentDomain.BaseDirectory + @"Library";
            string targetFileName = "";
            // Numbers are zero-padded, so descending string order puts the highest number first;
            // for example, Library00000003.dwg comes before Library00000002.dwg.
            var libs = Directory.GetFiles(dirPath, "Library*.dwg").OrderByDescending(f => f).ToArray();
            targetFileName = libs[0];
            long bufferLength = new FileInfo(targetFileName).Length;
            if (bufferLength > bufferSize)
            {
                //名称+1
                string name = new FileInfo(targetFileName).Name;
                // Example: for Library00000003.dwg, the eight characters after "Library" are
                // 00000003, so n is 4 and the new file becomes Library00000004.dwg, padded back to
                // eight digits.
                int n = int.Parse(name.Substring(7, 8)) + 1;
               
                targetFileName = dirPath + @"\Library" + n.ToString().PadLeft(8, '0') + ".dwg";
                string sourceFileName = AppDomain.CurrentDomain.BaseDirectory + @"Templates\Library.dwg";
                //新建文件
                FileInfo fileInfo = new FileInfo(sourceFileName);
                // A new library drawing starts as a copy of the template. CopyTo throws if a file
                // with the target name already exists.
                fileInfo.CopyTo(targetFileName);
            }
            return targetFileName;
        }

        public static string GetTempSldFileName()
        {
            // The path is always temp.sld in the TEMP folder. Any existing file is deleted so an
            // old slide isn't taken as new output.
            string tempFile = Environment.GetEnvironmentVariable("TEMP") + @"\temp.sld";
            if(File.Exists(tempFile))
            {
                File.Delete(tempFile);
            }
            return tempFile;
        }
    }
}
