/*
 * Supplies NewDrawing to the other test classes and checks two things: loading the document tree
 * stores it in the drawing, and a later load reads it back. Tests in this assembly run one at a
 * time because they share static state such as Document.DocumentCollection, LayoutManager.Current
 * and Console.Out.
 */
using BIMLib.Modules;
using IntelliCAD.ApplicationServices.Core;
using Teigha.DatabaseServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BIMLib.Tests
{
    public class StartTests
    {
        /// <summary>
        /// 新图形，按 Initialize 的方式载入文档树
        /// </summary>
        internal static IntelliCAD.ApplicationServices.Document NewDrawing()
        {
            var doc = Application.DocumentManager.Add("");
            Plugin.LoadDocument();
            return doc;
        }

        private static ObjectId SavedTreeId(Database db)
        {
            var nod = (DBDictionary)db.NamedObjectsDictionaryId.GetObject(OpenMode.ForRead);
            return nod.GetAt("MyDocument");
        }

        [Fact]
        public void LoadSavesTreeInNewDrawingAndReadsItBackLater()
        {
            var db = NewDrawing().Database;
            var savedId = SavedTreeId(db);

            Assert.Equal("项目", Document.DocumentCollection[0].Title);
            Assert.Equal(3000, Document.Project.DefaultHeight);
            Assert.Equal("A2图纸", Document.Project.DefaultPageName);

            // Clearing the static tree makes LoadDocument read from the drawing again; the
            // unchanged ObjectId shows that no new entry was written.
            Document.DocumentCollection = null;
            Plugin.LoadDocument();

            Assert.Equal(savedId, SavedTreeId(db));
            Assert.NotNull(Document.GetDocModel("00010006"));
        }

        [Theory]
        [InlineData("^C_tzgl s Model ")]
        [InlineData("^C_tzgl  Model ")]
        public void TzglSwitchesToModel(string command)
        {
            var doc = NewDrawing();
            // Starting from Layout1 makes the switch to Model observable; the second case leaves
            // the option word empty.
            LayoutManager.Current.CurrentLayout = "Layout1";

            doc.SendStringToExecute(command, true, false, true);

            Assert.Equal("Model", LayoutManager.Current.CurrentLayout);
        }
    }
}
