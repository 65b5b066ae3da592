/*
 * Keeps a tree of drawing sheets (DocModel nodes) in step with the layouts of the active drawing,
 * along with floors and per-sheet layout settings, all held in static state. Node ids are built by
 * appending a four-digit counter to the parent id: "0001" is the root, "00010001" the floor group
 * and "000100010001" its first child. Lookups by id or title search the tree under
 * DocumentCollection's first element. DocManager reads a keyword and dispatches to the sheet
 * operations, while the overloads that take a DocModel only send command strings such as "_tzgl"
 * or "_xstz" to the command line. Init writes a default tree as JSON into the drawing, and
 * CheckFont and CreateRefDwg are separate helpers for text styles and a reference drawing copy.
 */
using BIMLib.Common;
using BIMLib.Models;
using BIMLib.Windows;
using IntelliCAD.ApplicationServices;
using IntelliCAD.EditorInput;
using Teigha.Geometry;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using Teigha.DatabaseServices;
using Application = IntelliCAD.ApplicationServices.Core.Application;

namespace BIMLib.Modules
{
    /// <summary>
    /// 图纸模块
    /// </summary>
    public static class Document
    {
        /// <summary>
        /// Raised through the Call… methods below; each passes a sheet title, and
        /// AddLayoutEventHander also passes a type.
        /// </summary>
        public static event DocShowChangedEventHander DocShowChangedEventHander;
        public static event AddLayoutEventHander AddLayoutEventHander;
        public static event SetupRefEventHander SetupRefEventHander;
        /// <summary>
        /// Font file name that CheckFont writes into each style the user agrees to replace; nothing
        /// in this class assigns it.
        /// </summary>
        public static string m_replaceFontName;
        /// <summary>
        /// Backing field for DocumentCollection; the getter creates an empty collection on first
        /// read, so callers never get null even after the setter is given null.
        /// </summary>
        private static ObservableCollection<DocModel> _documentCollection;
        public static ObservableCollection<DocModel> DocumentCollection
        {
            get
            {
                if (_documentCollection == null)
                {
                    _documentCollection = new ObservableCollection<DocModel>();
                }
                return _documentCollection;
            }
            set => _documentCollection = value;
        }
        /// <summary>
        /// Sheets created through AddDoc in this session, matched by Title when a sheet is renamed
        /// or deleted.
        /// </summary>
        private static ObservableCollection<LayoutModel> LayoutCollection { get; set; } = new ObservableCollection<LayoutModel>();
        /// <summary>
        /// Floors created through AddFloor; NewDoc turns them into the title/id list offered by the
        /// sheet dialog.
        /// </summary>
        private static ObservableCollection<FloorModel> FloorCollection { get; set; } = new ObservableCollection<FloorModel>();
        /// <summary>
        /// DefaultHeight seeds new floors and DefaultPageName seeds new sheets, so this must be set
        /// before AddFloor or NewDoc runs.
        /// </summary>
        public static ProjectModel Project { get; set; }
        private static Model Model { get; set; }
        private static ObservableCollection<KeyValuePair<string, ObjectId>> Entities;

        public static long LayoutID { get; set; }
        /// <summary>
        /// 初始化
        /// </summary>
        public static void Init()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            // Fixed starting tree: a project root with a model node, a floor group holding one
            // floor, and groups for plan, elevation, section, detail and working sheets. ParentId
            // links them and is resolved into Children below.
            var treeList = new ObservableCollection<DocModel>()
            {
                new DocModel() { Title = "项目", Id = "0001", Type = "PR", IsShow = null, IsEnabled = false, IsExpanded = true, Property = "{\"DefaultHeight\":3000,\"DefaultPageName\":\"A2图纸\"}" },
                new DocModel() { Title = "模型", Id = "00010000", ParentId = "0001", Type = "MX", IsShow = true, IsEnabled = false },
                new DocModel() { Title = "楼层", Id = "00010001", ParentId = "0001", Type = "FS", IsEnabled = false, IsExpanded = true },
                new DocModel() { Title = "一层", Id = "000100010001", ParentId = "00010001", Type = "FL", IsShow = true, IsEnabled = true, Property = "{\"PageName\":\"A2图纸\",\"FloorID\":\"000100010001\"}" },
                new DocModel() { Title = "平面图", Id = "00010002", ParentId = "0001", Type = "PL", IsShow = false, IsEnabled = false },
                new DocModel() { Title = "立面图", Id = "00010003", ParentId = "0001", Type = "EL", IsShow = false, IsEnabled = false },
                new DocModel() { Title = "剖面图", Id = "00010004", ParentId = "0001", Type = "SL", IsShow = false, IsEnabled = false },
                new DocModel() { Title = "节点图", Id = "00010005", ParentId = "0001", Type = "JD", IsShow = false, IsEnabled = false },
                new DocModel() { Title = "工作图", Id = "00010006", ParentId = "0001", Type = "WK", IsShow = false, IsEnabled = false },
            };
            // Only the model node ("MX") matches in this tree, so the loop gives it the layout id
            // of "Model". LayoutID is stored as the object id's raw pointer value, which
            // SetupLayout and DocShowChanged later turn back into an ObjectId.
            var lds = treeList.Where(d => d.Type == "TZ" || d.Type == "MX").ToList();
            foreach (var item in lds)
            {
                var layoutName = item.Type == "MX" ? "Model" : item.Title;
                if (item.Id == "0001000100010001")
                {
                    var floorLayoutId = Teigha.DatabaseServices.LayoutManager.Current.GetLayoutId(item.Title);
                    item.Property = string.Format("{{\"LayoutId\":{0},\"FloorID\":\"{1}\"}}", floorLayoutId.OldIdPtr.ToInt64(), "000100010001");
                }
                item.LayoutID = Teigha.DatabaseServices.LayoutManager.Current.GetLayoutId(layoutName).OldIdPtr.ToInt64();
            }
            // Only nodes without a ParentId become roots, here the single project node; every
            // other node is reached through Children.
            var rootCollection = new ObservableCollection<DocModel>();

            foreach (var item in treeList)
            {
                if (item.ParentId == null)
                {
                    rootCollection.Add(item);
                }
                // Every node gets a Children list, so sheets can be added under any of them.
                item.Children = new ObservableCollection<DocModel>();
                // Each node scans the whole list for its children, so children keep the order they
                // have in treeList.
                foreach (var c in treeList)
                {
                    if (c.ParentId == item.Id)
                    {
                        item.Children.Add(c);
                    }
                }
            }
            // The tree is serialized from the root, so each node appears once, nested inside its
            // parent's Children.
            var docJson = JsonConvert.SerializeObject(rootCollection);
            using (var tr = db.TransactionManager.StartTransaction())
            {
                // The JSON is stored as one string (group code 1) in an Xrecord under "MyDocument"
                // in the named objects dictionary. SetAt replaces any entry already under that
                // key, and the new Xrecord must be registered with the transaction before Commit.
                var nodC = tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite) as DBDictionary;
                var xrecord = new Xrecord { Data = new ResultBuffer { new TypedValue(1, docJson), } };
                nodC.SetAt("MyDocument", xrecord);
                tr.AddNewlyCreatedDBObject(xrecord, true);
                tr.Commit();
            }
        }
        public static void DocManager()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            PromptKeywordOptions pko = new PromptKeywordOptions("\n" + "输入图纸选项 [复制(C)/删除(D)/新建(N)/新建图纸(T)/重命名(R)/设置当前(S)/保存(SA)/模板(T)/? 列表(L)] <设置> ");
            pko.AppendKeywordsToMessage = false;
            // AllowNone lets a bare Enter return PromptStatus.None, which is handled like "S" and
            // switches sheets.
            pko.AllowNone = true;
            pko.Keywords.Add("NEW");
            pko.Keywords.Add("N");
            pko.Keywords.Add("RENAME");
            pko.Keywords.Add("R");
            pko.Keywords.Add("DELETE");
            pko.Keywords.Add("D");
            pko.Keywords.Add("T");
            pko.Keywords.Add("S");
            PromptResult pr = ed.GetKeywords(pko);
            // Cancel returns quietly; any other result not matched below also does nothing.
            if (pr.Status == PromptStatus.Cancel) return;
            if (pr.Status == PromptStatus.None || pr.StringResult == "S")
            {
                SwitchLayout();
            }
            else if (pr.StringResult == "NEW" || pr.StringResult == "N")
            {
                NewLayout();
            }
            else if (pr.StringResult == "TJTZ" || pr.StringResult == "T")
            {
                NewDoc();
            }
            else if (pr.StringResult == "RENAME" || pr.StringResult == "R")
            {
                Rename();
            }
            else if (pr.StringResult == "DELETE" || pr.StringResult == "D")
            {
                DeleteDoc();
            }
        }
        /// <summary>
        /// 对图纸进行重命名
        /// </summary>
        private static void Rename()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var res = ed.GetString("\n输入图纸名");
            if (res.Status == PromptStatus.Cancel)
            {
                return;
            }
            var name = res.StringResult;


            // Only the exact text "Model" is refused here.
            if (name == "Model")
            {
                ed.WriteMessage("\n提示:Model名称不能修改");
            }
            else
            {
                var res2 = ed.GetString("\n输入新的图纸名");
                if (res2.Status == PromptStatus.Cancel)
                {
                    return;
                }
                // The node is looked up by its old title. Then the node title, the session's
                // LayoutModel if any, and the drawing layout are all renamed, so the three keep
                // the same name that later lookups by title depend on.
                var docModel = GetDocModelByTitle(name);
                if (docModel == null)
                {
                    ed.WriteMessage("\n错误:没有此图纸");
                    return;
                }
                var newName = res2.StringResult;
                docModel.Title = newName;
                var layoutModel = LayoutCollection.FirstOrDefault(l => l.Title == name);
                if (layoutModel != null)
                {
                    layoutModel.Title = newName;
                }
                // A hidden sheet has no layout to rename.
                if (!LayoutManager.Current.GetLayoutId(name).IsNull)
                {
                    LayoutManager.Current.RenameLayout(name, newName);
                }
            }
        }
        #region 图纸管理

        /// <summary>
        /// 新建图纸
        /// </summary>
        private static void NewLayout()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var res = ed.GetString("\n输入图纸名");
            if (res.Status == PromptStatus.Cancel)
            {
                return;
            }
            var name = res.StringResult;
            // Any name containing "布局" is replaced by the first free "布局N" with N from 1 to 99.
            // For example, if "布局1" and "布局2" exist, typing "布局" gives "布局3"; if all 99 are taken,
            // the typed name is kept unchecked.
            if (name.IndexOf("布局") >= 0)
            {
                string defName;
                for (int i = 1; i < 100; i++)
                {
                    defName = "布局" + i.ToString();
                    if (GetDocModelByTitle(defName) == null)
                    {
                        name = defName;
                        break;
                    }
                }
            }
            else
            {
                // Other names must not match any node title already in the tree.
                if (GetDocModelByTitle(name) != null)
                {
                    ed.WriteMessage("\n错误:已经存在名称:{0}的图纸", name);
                    return;
                }
            }
            // Sheets created by this path always go under the working-sheet group "00010006".
            var groupModel = GetDocModel("00010006");
            var newLayoutModel = new LayoutModel
            {
                Title = name,
            };

            AddDoc(groupModel, newLayoutModel);
        }
        /// <summary>
        /// 设置当前图纸
        /// </summary>
        /// <param name="docModel"></param>
        public static void SetCurrentLayout(DocModel docModel)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var name = docModel.Title;
            // The tree calls the model node "模型" while the drawing calls its layout "Model".
            if (name == "模型") name = "Model";
            // Nothing is sent when the sheet is already current. Otherwise "^C" cancels any
            // running command, and the rest runs "_tzgl" with option s and the sheet name, each
            // space acting as Enter.
            if (LayoutManager.Current.CurrentLayout != name)
            {
                doc.SendStringToExecute("^C_tzgl s " + name, true, false, true);
            }
        }
        /// <summary>
        /// 切换图纸
        /// </summary>
        public static void SwitchLayout()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var res = ed.GetString("\n输入名称");
            if (res.Status == PromptStatus.OK)
            {
                string name = res.StringResult;
                // "模型" becomes "Model" here and is turned back into "模型" by GetDocModelByTitle,
                // while the layout switch below needs "Model".
                if (res.StringResult == "模型") name = "Model";
                var docModel = GetDocModelByTitle(name);
                if (docModel == null)
                {
                    ed.WriteMessage("\n错误:没有此图纸");
                    return;
                }
                // A sheet marked hidden is shown through DocShowChanged rather than switched to
                // directly; a null IsShow, as on the project node, takes the else branch.
                if (docModel.IsShow == false)
                {
                    DocShowChanged(docModel);
                }
                else
                {
                    LayoutManager.Current.CurrentLayout = name;
                }
            }
        }
        public static void CallDocShowChangedEventHander(string docTitle)
        {
            // A null-conditional call skips the event when no handler is attached.
            DocShowChangedEventHander?.Invoke(docTitle);
        }
        public static void CallSetupRefEventHander(string docTitle)
        {
            SetupRefEventHander?.Invoke(docTitle);
        }
        public static void CallAddLayoutEventHander(string docTitle, string docType)
        {
            AddLayoutEventHander?.Invoke(docTitle, docType);
        }
        public static void AddLayout(DocModel docModel)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var type = docModel.Type;
            string name = "";
            // The type picks the answers sent after "_tzgl". A floor ("CC") gives T, M and the
            // floor title, matching DocManager's T choice and NewDoc's M choice with its
            // floor-name prompt. "EL" and "SL" give T with E or S, and any other type sends the
            // bare command.
            switch (type)
            {
                case "CC":
                    name = " T M " + docModel.Title + " ";
                    break;
                case "EL":
                    name = " T E ";
                    break;
                case "SL":
                    name = " T S ";
                    break;
            }
            doc.SendStringToExecute("^C_tzgl" + name, true, false, true);
        }
        /// <summary>
        /// 新建图纸
        /// 特殊图纸类型:立面图 平面图 剖面图 节点图 工作图
        /// </summary>
        public static void NewDoc()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;
            DocModel nodeDocModel = null;
            PromptKeywordOptions pko = new PromptKeywordOptions("\n" + "输入新建图纸类型 [楼层(L)/楼层明细图(M)/立面图(E)/剖面图(S)/节点图(J)/工作图(W)]");
            pko.AppendKeywordsToMessage = false;
            pko.Keywords.Add("L");
            pko.Keywords.Add("M");
            pko.Keywords.Add("E");
            pko.Keywords.Add("S");
            pko.Keywords.Add("J");
            pko.Keywords.Add("W");
            PromptResult pr = ed.GetKeywords(pko);
            if (pr.Status == PromptStatus.Cancel) return;
            // "L" creates a floor instead of a sheet; every other choice first settles which node
            // the new sheet goes under.
            if (pr.StringResult == "L")
            {
                AddFloor();
            }
            else
            {
                if (pr.StringResult == "M")
                {
                    var res = ed.GetString("\n输入楼层名称");
                    if (res.Status == PromptStatus.Cancel) return;
                    // "M" puts the sheet under a node found by its title; the lookup matches any
                    // node title, not only floors.
                    nodeDocModel = GetDocModelByTitle(res.StringResult);
                    if (nodeDocModel == null)
                    {
                        ed.WriteMessage("\n没有此楼层");
                        return;
                    }
                }
                else if (pr.StringResult == "E")
                {
                    nodeDocModel = GetDocModel("00010003");
                }
                else if (pr.StringResult == "S")
                {
                    nodeDocModel = GetDocModel("00010004");
                }
                else if (pr.StringResult == "J")
                {
                    nodeDocModel = GetDocModel("00010005");
                }
                else if (pr.StringResult == "W")
                {
                    nodeDocModel = GetDocModel("00010006");
                }
                // The page list offered in the dialog is the key set of the drawing's plot
                // settings dictionary, that is, its named page setups.
                var pageNames = new List<string>();
                var plotSettings = db.PlotSettingsDictionaryId.GetObject(OpenMode.ForRead) as IDictionary;
                foreach (string key in plotSettings.Keys)
                {
                    pageNames.Add(key);
                }
                var newLayoutModel = new LayoutModel { PageName = Project.DefaultPageName };
                // A sheet under a floor ("CC") is tied to that floor.
                if (nodeDocModel.Type == "CC")
                {
                    newLayoutModel.FloorID = nodeDocModel.Id;
                }
                // Floor and page choices reach the dialog through static properties on
                // LayoutModel, so they are filled before the window is shown.
                var floorList = new ObservableCollection<KeyValuePair<string, string>>();
                foreach (var floor in FloorCollection)
                {
                    floorList.Add(new KeyValuePair<string, string>(floor.Title, floor.Id));
                }
                LayoutModel.FloorList = floorList;
                LayoutModel.PageList = pageNames;
                var winLayout = new WindowLayout(newLayoutModel);
                Application.ShowModalWindow(winLayout);
                // Any result other than "cancel" adds the sheet with the values the dialog wrote
                // into newLayoutModel.
                if (winLayout.Result == "cancel")
                {
                    return;
                }
                AddDoc(nodeDocModel, newLayoutModel);
            }
        }
        private static void AddDoc(DocModel nodeDocModel, LayoutModel newLayoutModel)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            // The layout is created in the drawing under the given title before the tree changes.
            var layoutId = Teigha.DatabaseServices.LayoutManager.Current.CreateLayout(newLayoutModel.Title);
            // The id is the parent id plus the parent's child count plus one, padded to four
            // digits; for example, parent "00010006" with two children gives "000100060003".
            var newId = nodeDocModel.Id.Trim() + (nodeDocModel.Children.Count + 1).ToString().PadLeft(4, '0');
            newLayoutModel.Id = newId;
            newLayoutModel.LayoutId = layoutId.OldIdPtr.ToInt64();
            LayoutCollection.Add(newLayoutModel);
            // Sheet nodes get type "TZ", which GetElevation relies on, and start shown; the
            // parent's shown state is then recomputed.
            nodeDocModel.Children.Add(new DocModel { Title = newLayoutModel.Title, Id = newLayoutModel.Id, LayoutID = newLayoutModel.LayoutId, ParentId = nodeDocModel.Id, Type = "TZ", IsShow = true, IsEnabled = true });
            RefreshShowState(nodeDocModel);

            // The layout is made current before SetupLayout so that its viewports exist when
            // SetupLayout reads the second entry of its viewport list.
            LayoutManager.Current.CurrentLayout = newLayoutModel.Title;
            SetupLayout(newLayoutModel);

            ed.Regen();
            ed.WriteMessage("\n新增图纸:{0}", newLayoutModel.Title);
        }
        public static void DeleteDoc(DocModel model)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            // Same command-string route as SetCurrentLayout, with option D and the sheet title.
            doc.SendStringToExecute("^C_tzgl D " + model.Title, true, false, true);
        }
        /// <summary>
        /// 删除布局
        /// </summary>
        public static void DeleteDoc()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;
            // The current layout name is the default, kept when the user just presses Enter and an
            // empty string comes back.
            string name = LayoutManager.Current.CurrentLayout;
            var res = ed.GetString($"\n输入图纸名称<{name}>");
            if (res.Status == PromptStatus.Cancel) return;
            if (res.StringResult != "")
            {
                name = res.StringResult;
            }

            using (var tr = db.TransactionManager.StartTransaction())
            {
                var layoutDictionary = tr.GetObject(db.LayoutDictionaryId, OpenMode.ForWrite, true) as DBDictionary;
                // The layout dictionary includes "Model", so with two entries or fewer, removing
                // this one would leave at most the model entry. The sheet is kept and nothing is
                // written, since the transaction is disposed uncommitted.
                if (layoutDictionary.Count <= 2 && layoutDictionary.Contains(name))
                {
                    ed.WriteMessage("\n提示:必须有个图纸窗口显示");
                    return;
                }
                // A sheet hidden through DocShowChanged has no dictionary entry, so only its
                // LayoutModel and tree node are removed.
                if (layoutDictionary.Contains(name))
                {
                    LayoutManager.Current.DeleteLayout(name);
                }

                // Floors and sheets that were not added in this session have no LayoutModel.
                var layoutModel = LayoutCollection.FirstOrDefault(l => l.Title == name);
                if (layoutModel != null) LayoutCollection.Remove(layoutModel);
                // The tree node is found by title and its parent by id, and the node is taken out
                // of the parent's Children.
                var model = GetDocModelByTitle(name);
                var pModel = GetDocModel(model.ParentId);
                pModel.Children.Remove(model);

                tr.Commit();
            }
        }
        #endregion

        #region 工程管理
        /// <summary>
        /// 工程设置
        /// </summary>
        public static void ProjectSetup()
        {
            // The dialog edits a copy, which becomes the project only on OK.
            var model = Project.Clone();
            var winSetup = new WindowProjectSetup(model);
            DialogHelper.ShowDialog(winSetup);
            if (winSetup.Result == "ok")
            {
                Project = model;
            }
        }
        #endregion
        /// <summary>
        /// 设置新布局
        /// </summary>
        /// <param name="layoutModel"></param>
        private static void SetupLayout(LayoutModel layoutModel)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            // The stored long is the ObjectId's in-memory pointer, so it resolves only within the
            // drawing session in which it was taken.
            var layoutId = new ObjectId(new IntPtr(layoutModel.LayoutId));
            var layout = layoutId.GetObject(OpenMode.ForRead) as Layout;
            int elevation = GetElevation(layoutModel.Id);
            var entIds=layout.GetViewports();
            // Entry 0 of GetViewports is the paper space viewport itself, so entry 1 is the
            // sheet's first floating viewport.
            Viewport vp = entIds[1].GetObject(OpenMode.ForWrite) as Viewport;
            vp.GridOn = false;
            // The UCS origin is raised to the floor elevation with world X and Y axes. For
            // example, a sheet under a floor at elevation 3000 gets origin (0, 0, 3000), and
            // follow mode makes the viewport show the plan view of that UCS.
            vp.SetUcs(new Point3d(0, 0, elevation), new Vector3d(1, 0, 0), new Vector3d(0, 1, 0));
            vp.UcsFollowModeOn = true;//设置ucs跟随模式
            ObjectContextManager ocm = db.ObjectContextManager;
            ObjectContextCollection occ = ocm.GetContextCollection("ACDB_ANNOTATIONSCALES");
            // The 1:100 scale must already exist in the drawing's annotation scales; otherwise
            // annotationScale is null and the next line throws.
            var annotationScale = occ.GetContext("1:100") as AnnotationScale;
            vp.AnnotationScale = annotationScale;
            // CustomScale takes the scale's ratio of paper to drawing units, 1/100 = 0.01, so the
            // viewport shows model space at 1:100.
            vp.CustomScale = annotationScale.Scale;
        }

        /// <summary>
        /// 获取当前图纸的高度值
        /// </summary>
        /// <param name="idDoc"></param>
        /// <returns></returns>
        private static int GetElevation(string idDoc)
        {
            var layoutModel = GetDocModel(idDoc);
            DocModel floorModel = null;
            // Only sheets ("TZ") under a floor (a child of the floor group "00010001") take that
            // floor's elevation; every other node is placed at 0.
            if (layoutModel.Type == "TZ")
            {
                floorModel = GetDocModel(layoutModel.ParentId);
            }
            if (floorModel == null || floorModel.ParentId != "00010001")
            {
                return 0;
            }
            // The floor's Property holds a FloorModel serialized as JSON, as AddFloor writes it,
            // and its Elevation is returned unchanged.
            var data = JsonConvert.DeserializeObject<FloorModel>(floorModel.Property);
            return data.Elevation;
        }
        /// <summary>
        /// 图纸显示状态变更
        /// </summary>
        public static void DocShowChanged(DocModel model)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            // Same command-string route, running "_xstz" with the sheet title.
            doc.SendStringToExecute("^C_xstz "+model.Title, true, false, true);
        }
        /// <summary>
        /// 图纸显示状态变更
        /// </summary>
        public static void DocShowChanged()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;
            var res = ed.GetString("\n输入图纸名称");
            if (res.Status == PromptStatus.Cancel) return;
            var docModel = GetDocModelByTitle(res.StringResult);
            if (docModel == null)
            {
                ed.WriteMessage("\n错误:没有此图纸");
                return;
            }
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var layoutDictionary = tr.GetObject(db.LayoutDictionaryId, OpenMode.ForWrite, true) as IDictionary;
                // A sheet counts as shown when its title is a key in the layout dictionary, and
                // the two branches toggle that.
                if (layoutDictionary.Contains(docModel.Title))
                {
                    // With two entries or fewer, the last paper layout would vanish, so the entry
                    // stays, IsShow is forced to true and nothing is committed.
                    if (layoutDictionary.Count <= 2)
                    {
                        docModel.IsShow = true;
                        ed.WriteMessage("\n提示:必须有个图纸窗口显示");
                        return;
                    }
                    // The sheet is made current, its entry removed, and the previous layout
                    // restored; if the hidden sheet was itself current, the first remaining key
                    // becomes current instead.
                    var currentName = LayoutManager.Current.CurrentLayout;
                    LayoutManager.Current.CurrentLayout = docModel.Title;
                    layoutDictionary.Remove(docModel.Title);
                    if (currentName != docModel.Title)
                    {
                        LayoutManager.Current.CurrentLayout = currentName;
                    }
                    else
                    {
                        LayoutManager.Current.CurrentLayout = ((StringCollection)layoutDictionary.Keys)[0];
                    }
                    ed.WriteMessage("\n{0}关闭", docModel.Title);
                    docModel.IsShow = false;
                }
                else
                {
                    // Removing a dictionary entry does not erase the layout object, so it is
                    // reopened from the stored LayoutID (opened even if erased) and added back
                    // under its title.
                    ObjectId layoutId = new ObjectId(new IntPtr(docModel.LayoutID));
                    DBObject tab = layoutId.GetObject(OpenMode.ForWrite, true);
                    layoutDictionary.Add(docModel.Title, tab);
                    LayoutManager.Current.CurrentLayout = docModel.Title;
                    ed.WriteMessage("\n{0}打开", docModel.Title);
                    docModel.IsShow = true;
                }
                tr.Commit();
            }
            // After a successful toggle, the parent's shown state is recomputed from all its
            // children.
            var parentModel = GetDocModel(docModel.ParentId);
            RefreshShowState(parentModel);
        }
        /// <summary>
        /// 刷新状态显示
        /// </summary>
        /// <param name="model"></param>
        private static void RefreshShowState(DocModel model)
        {
            // A parent counts as shown only if none of its children is hidden. Children with
            // IsShow null are ignored, and a parent with no children becomes shown; for example,
            // children true, null and false make the parent false.
            foreach (var item in model.Children)
            {
                if (item.IsShow == false)
                {
                    model.IsShow = false;
                    return;
                }
            }
            model.IsShow = true;
            return;
        }
        /// <summary>
        /// 增加楼层
        /// </summary>
        public static void AddFloor(DocModel docModel)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            // The argument is unused; the string runs "_tzgl" with T and L, matching DocManager's
            // T and NewDoc's L choices.
            doc.SendStringToExecute("^C_tzgl t l", true, false, true);
        }
        /// <summary>
        /// 增加楼层
        /// </summary>
        public static void AddFloor()
        {
            // New floors start at the project's default height.
            var floorModel = new FloorModel() { Height = Project.DefaultHeight };
            var winFloor = new WindowFloor(floorModel);


            DialogHelper.ShowDialog(winFloor);
            if (winFloor.Result == "cancel")
            {
            }
            else
            {
                var floorDoc = GetDocModel("00010001");
                // The id uses the same child-count scheme as AddDoc, so the third floor under
                // "00010001" gets "000100010003" whatever position it is inserted at.
                var newId = floorDoc.Id.Trim() + (floorDoc.Children.Count + 1).ToString().PadLeft(4, '0');
                floorModel.Id = newId;
                FloorCollection.Add(floorModel);
                // The node is inserted by elevation rather than appended.
                int index = GetFloorIndex(floorDoc, floorModel);
                // Floor nodes have type "CC", start hidden and disabled, and carry the FloorModel
                // as JSON, which GetElevation and GetFloorIndex read back. Since the new node is
                // hidden, RefreshShowState marks the floor group hidden.
                floorDoc.Children.Insert(index, new DocModel { Title = floorModel.Title, Id = newId, ParentId = floorDoc.Id, Type = "CC", Property = JsonConvert.SerializeObject(floorModel), IsShow = false, IsEnabled = false, Children = new ObservableCollection<DocModel>() });
                RefreshShowState(floorDoc);
            }
        }

        /// <summary>
        /// 楼层设置
        /// </summary>
        public static void SetupFloor(DocModel docModel)
        {
            // The dialog edits a FloorModel rebuilt from the node's JSON with the node's current
            // title; on OK, the title and the re-serialized JSON are written back to the node.
            var floorModel = JsonHelper.DeserializeFloor(docModel.Property);
            floorModel.Title = docModel.Title;
            var winFloor = new WindowFloor(floorModel);
            DialogHelper.ShowDialog(winFloor);
            if (winFloor.Result == "cancel")
            {
                return;
            }
            docModel.Title = floorModel.Title;
            docModel.Property = JsonHelper.SerializeFloor(floorModel);
        }

        /// <summary>
        /// 获取楼层位置
        /// </summary>
        /// <param name="floorDoc"></param>
        /// <param name="floor"></param>
        /// <returns></returns>
        private static int GetFloorIndex(DocModel floorDoc, FloorModel floor)
        {
            // Returns the index of the first child whose elevation is higher than the new floor's,
            // or the child count if none is, so floors stay in ascending order and ties go after
            // existing ones. For example, children at 0, 3000 and 6000 with a new floor at 3000
            // give index 2. Every child's Property must parse as a FloorModel.
            int i = 0;
            FloorModel item;
            foreach (var c in floorDoc.Children)
            {
                item = JsonConvert.DeserializeObject<FloorModel>(c.Property);
                if (floor.Elevation < item.Elevation)
                {
                    return i;
                }
                i++;
            }
            return i;
        }

        /// <summary>
        /// USC发生改变
        /// </summary>
        public static void USCChanged()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;
            var viewPortId = ed.CurrentViewportObjectId;
        }
        /// <summary>
        /// 显示视口剪切线
        /// </summary>
        public static void ShowViewClub()
        {

        }
        public static DocModel GetDocModel(string id)
        {
            DocModel docModel;
            try
            {
                // Searches the descendants of DocumentCollection's first element. First throws
                // when nothing matches and indexing throws on an empty collection; both are
                // caught, so the method returns null, and with duplicate ids the first in search
                // order wins.
                docModel = DocumentCollection[0].Descendants().First(d => d.Id == id);
            }
            catch
            {
                docModel = null;
            }
            return docModel;
        }
        public static DocModel GetDocModelByTitle(string title)
        {
            DocModel docModel;
            // "Model" is accepted for the model node, which the tree titles "模型"; other titles
            // must match exactly, and the first match wins.
            if (title == "Model") title = "模型";
            try
            {
                docModel = DocumentCollection[0].Descendants().First(d => d.Title == title);
            }
            catch
            {
                docModel = null;
            }
            return docModel;
        }
        /// <summary>
        /// 检查原有的文字样式，出现新字体时替换
        /// </summary>
        public static void CheckFont(string fonts,string bigfonts)
        {
            // Both lists are semicolon-separated file names, lowercased after a trailing ';' is
            // trimmed; for example, "Simplex.shx;txt.shx;" becomes ["simplex.shx", "txt.shx"].
            // Style file names are lowercased too, so the checks below ignore case.
            fonts=fonts.TrimEnd(';').ToLower();
            bigfonts=bigfonts.TrimEnd(';').ToLower();
            var fontNames = fonts.Split(';');
            var bigfontNames = bigfonts.Split(';');
            Array.Sort(fontNames);
            Array.Sort(bigfontNames);
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            List<TextStyleTableRecord> textStyleTableRecords = new List<TextStyleTableRecord>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var tsIds = new List<ObjectId>();
                //收集样式ID
                for (long i = 0; i <= db.Handseed.Value; i++)
                {
                    ObjectId id = ObjectId.Null;
                    if (db.TryGetObjectId(new Handle(i), out id)
                        && id != ObjectId.Null
                        && !id.IsErased)
                    {
                        DBObject obj = tr.GetObject(id, OpenMode.ForRead, true);
                        if (obj.GetRXClass().Name == "AcDbMText")
                        {
                            var t = obj as MText;
                            if (!tsIds.Contains(t.TextStyleId))
                            {
                                tsIds.Add(t.TextStyleId);
                            }
                        }
                        else if (obj.GetRXClass().Name == "AcDbText")
                        {
                            var t = obj as DBText;
                            if (!tsIds.Contains(t.TextStyleId))
                            {
                                tsIds.Add(t.TextStyleId);
                            }
                        }
                    }
                }
                foreach (var tsid in tsIds)
                {
                    var textStyle = (TextStyleTableRecord)tr.GetObject(tsid, OpenMode.ForRead);
                    // A style with a big font set is checked on that big font, any other style on
                    // its font file; a name missing from the given list collects the style.
                    if (textStyle.BigFontFileName!="")
                    {
                        if (!bigfontNames.Contains(textStyle.BigFontFileName.ToLower()))
                        {
                            textStyleTableRecords.Add(textStyle);
                        }
                    }
                    else if (!fontNames.Contains(textStyle.FileName.ToLower()))
                    {
                        textStyleTableRecords.Add(textStyle);
                    }
                }
                // With nothing to replace, the method returns, and the uncommitted transaction
                // changes nothing.
                if (textStyleTableRecords.Count == 0)
                    return;
                // The first dialog reports how many styles are affected; a false result stops
                // before any change.
                var winCheck = new WindowFontsQA(textStyleTableRecords.Count);
                var res=DialogHelper.ShowDialogOther(winCheck);
                if (!(bool)res)
                {
                    return;
                }
                foreach (var item in textStyleTableRecords)
                {
                    // Each style gets its own replace dialog. When it returns true,
                    // m_replaceFontName replaces the big font if the style has one, otherwise the
                    // font file.
                    var winReplace = new WindowReplaceFont(fontNames, bigfontNames,item.Name, item.FileName, item.BigFontFileName);
                    if (DialogHelper.ShowDialogOther(winReplace).Value)
                    {
                        // The record was opened for read, so it is upgraded to write for the
                        // change and downgraded afterwards.
                        item.UpgradeOpen();
                        if (item.BigFontFileName != "")
                        {
                            item.BigFontFileName = m_replaceFontName;
                        }
                        else
                        {
                            item.FileName = m_replaceFontName;
                        }
                        item.DowngradeOpen();
                    }
                }
                tr.Commit();
            }
        }
        /// <summary>
        /// 创建参照文件
        /// </summary>
        /// <returns></returns>
        public static string CreateRefDwg(string fileName)
        {
            // The template "ref.dwg" in the application's Templates folder is copied into the TEMP
            // folder under the given file name, and that path is returned.
            var refPath = Environment.GetEnvironmentVariable("TEMP") + "\\" + fileName;
            var p = AppDomain.CurrentDomain.BaseDirectory+"Templates\\"+"ref.dwg";
            FileHelper.CopyFile(p, refPath);
            return refPath;
        }
    }
}
