using BIMLib.Common;
using BIMLib.Controls;
using BIMLib.Models;
using BIMLib.Windows;
using System.Collections.ObjectModel;
using Teigha.DatabaseServices;
using Teigha.Runtime;
using Application = IntelliCAD.ApplicationServices.Core.Application;

namespace BIMLib.Modules
{
    /// <summary>
    /// 插件入口：主程序加载时初始化，并注册命令
    /// </summary>
    public class Plugin : IExtensionApplication
    {
        public void Initialize()
        {
            LoadDocument();
            ShowPalette();
        }

        public void Terminate()
        {
        }

        /// <summary>
        /// 读取图形中保存的文档树和项目；图形中没有或读不出时先写入初始的树
        /// </summary>
        public static void LoadDocument()
        {
            var docs = ReadDocument();
            if (docs == null)
            {
                Document.Init();
                docs = ReadDocument();
            }
            Document.DocumentCollection = docs;
            Document.Project = JsonHelper.DeserializeProject(docs[0].Property);
        }

        private static ObservableCollection<DocModel> ReadDocument()
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var nodC = tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                if (!nodC.Contains("MyDocument"))
                {
                    return null;
                }
                var xrecord = tr.GetObject(nodC.GetAt("MyDocument"), OpenMode.ForRead) as Xrecord;
                return JsonHelper.DeserializeDoc(xrecord.Data.AsArray()[0].Value as string);
            }
        }

        /// <summary>
        /// 连接文档树的事件，显示面板并交给它文档树
        /// </summary>
        private static void ShowPalette()
        {
            Document.DocShowChangedEventHander += title => Document.DocShowChanged(Document.GetDocModelByTitle(title));
            DocTreeView.AddLayoutEventHander += (title, type) => Document.AddLayout(Document.GetDocModelByTitle(title));
            DocTreeView.DeleteDocEventHander += (title, type) => Document.DeleteDoc(Document.GetDocModelByTitle(title));
            DocTreeView.DocSelectedEventHander += title => Document.SetCurrentLayout(Document.GetDocModelByTitle(title));
            Menu.Show();
            Menu.RefreshDoc(Document.DocumentCollection);
        }

        [CommandMethod("TZGL")]
        public static void TZGL() => Document.DocManager();

        [CommandMethod("XSTZ")]
        public static void XSTZ() => Document.DocShowChanged();

        [CommandMethod("XMSZ")]
        public static void XMSZ() => Document.ProjectSetup();

        [CommandMethod("SJZX")]
        public static void SJZX() => Menu.Show();

        [CommandMethod("YSK")]
        public static void YSK() => Library.ShowLibManager(0);

        [CommandMethod("BOM")]
        public static void ShowBOM() => BOM.ShowBOMWindow();

        [CommandMethod("ZDYZW")]
        public static void ZDYZW() => DialogHelper.ShowDialog(new WindowCustomColumnGrid());

        [CommandMethod("SW")]
        public static void SW() => AppHelper.Run3D();

        [CommandMethod("YXPT")]
        public static void YXPT() => AppHelper.RunPlatform();
    }
}
