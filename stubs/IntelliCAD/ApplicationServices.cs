// 替身：代替 CAD 主程序的应用与文档，只有本项目调用的成员。
using System.Collections.Generic;
using System.IO;
using IntelliCAD.EditorInput;
using Teigha.DatabaseServices;

namespace IntelliCAD.ApplicationServices.Core
{
    public static class Application
    {
        /// <summary>
        /// 替身的系统变量表
        /// </summary>
        private static readonly Dictionary<string, object> SystemVariables = new Dictionary<string, object>
        {
            { "CPROFILE", "<<未命名配置>>" },
            { "LOGFILEPATH", Path.GetTempPath() },
            { "BASEFILE", "Templates\\base.dwg" }
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static object GetSystemVariable(string name) => SystemVariables[name.ToUpperInvariant()];

        public static bool? ShowModalWindow(System.Windows.Window window) => window.ShowDialog();
    }
}

namespace IntelliCAD.ApplicationServices
{
    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; private set; }

        /// <summary>
        /// 新建图形并置为当前；给出样板文件时从中读入
        /// </summary>
        public Document Add(string templateFileName)
        {
            var db = new Database(true, false);
            if (!string.IsNullOrEmpty(templateFileName)) db.ReadDwgFile(templateFileName, FileOpenMode.OpenForReadAndAllShare, true, "");
            HostApplicationServices.WorkingDatabase = db;
            MdiActiveDocument = new Document(db);
            return MdiActiveDocument;
        }
    }

    public class Document
    {
        internal Document(Database database)
        {
            Database = database;
            Editor = new Editor();
        }

        public Database Database { get; }

        public Editor Editor { get; }

        public DocumentWindow Window { get; } = new DocumentWindow();

        /// <summary>
        /// 把字符串交给命令行执行
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => CommandLine.Execute(command);
    }

    public class DocumentWindow
    {
        public void SetFocus()
        {
        }
    }
}
