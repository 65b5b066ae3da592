/*
 * Runs the plugin's sheet commands ^C_tzgl and ^C_xstz through the stub command line. Each test
 * then checks three results: the drawing's layout dictionary, the current layout, and the document
 * tree nodes with their titles, ids and IsShow flags. xUnit makes a new instance for each test, so
 * every test starts from its own drawing from StartTests.NewDrawing, which also reloads the tree.
 * Refusals are checked through the console text that Run captures.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using BIMLib.Modules;
using Teigha.DatabaseServices;
using Xunit;
using HostDocument = IntelliCAD.ApplicationServices.Document;

namespace BIMLib.Tests
{
    /// <summary>
    /// 图纸和楼层的命令，经替身命令行运行
    /// </summary>
    public class DocumentTests
    {
        private readonly HostDocument _doc = StartTests.NewDrawing();

        /// <summary>
        /// Swaps Console.Out for a StringWriter while the command runs, so whatever it writes is
        /// returned. The finally block puts the real writer back even if the command throws, so
        /// later tests print normally.
        /// </summary>
        private string Run(string command)
        {
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output);
            try
            {
                _doc.SendStringToExecute(command, true, false, true);
            }
            finally
            {
                Console.SetOut(stdout);
            }
            return output.ToString();
        }

        private IDictionary Layouts => (IDictionary)_doc.Database.LayoutDictionaryId.GetObject(OpenMode.ForRead);

        /// <summary>
        /// Gives the titles of the children of tree node 00010006, in tree order. It can be static
        /// because the tree is read through static Document members, not through this drawing
        /// object.
        /// </summary>
        private static string[] WorkSheets => Document.GetDocModel("00010006").Children.Select(d => d.Title).ToArray();

        [Fact]
        public void NewSheetGoesUnderWorkDrawingsAsCurrentLayout()
        {
            Run("^C_tzgl N A1 ");
            Run("^C_tzgl N 新布局 ");
            // Repeating A1 is refused, and the count of four layouts below shows that it added no
            // layout.
            var duplicate = Run("^C_tzgl N A1 ");

            Assert.Equal("布局1", LayoutManager.Current.CurrentLayout);
            Assert.Equal(new[] { "A1", "布局1" }, WorkSheets);
            Assert.Equal("000100060002", Document.GetDocModelByTitle("布局1").Id);
            Assert.Contains("已经存在名称:A1", duplicate);
            Assert.Equal(4, Layouts.Count);
            var layout = (Layout)LayoutManager.Current.GetLayoutId("A1").GetObject(OpenMode.ForRead);
            // Index 1 is the viewport that the sheet's scale applies to; index 0 is the layout's
            // own paper-space viewport.
            Assert.Equal(0.01, ((Viewport)layout.GetViewports()[1].GetObject(OpenMode.ForRead)).CustomScale);
        }

        [Fact]
        public void HideAndShowFollowLayoutDictionaryAndKeepLastSheet()
        {
            Run("^C_tzgl N A1 ");
            var group = Document.GetDocModel("00010006");
            var sheet = Document.GetDocModelByTitle("A1");

            Run("^C_xstz A1 ");
            Assert.False(Layouts.Contains("A1"));
            // The group node 00010006, which holds only A1 here, reports hidden along with the
            // sheet.
            Assert.Equal((false, false), (sheet.IsShow, group.IsShow));

            Run("^C_xstz A1 ");
            Assert.True(Layouts.Contains("A1"));
            Assert.Equal((true, true), (sheet.IsShow, group.IsShow));
            Assert.Equal("A1", LayoutManager.Current.CurrentLayout);

            // With Layout1 gone, A1 is the only layout left besides Model, so hiding it must be
            // refused.
            LayoutManager.Current.DeleteLayout("Layout1");
            Assert.Contains("必须有个图纸窗口显示", Run("^C_xstz A1 "));
            Assert.True(Layouts.Contains("A1"));
        }

        [Fact]
        public void SwitchToHiddenSheetShowsIt()
        {
            Run("^C_tzgl N A1 ");
            Run("^C_xstz A1 ");

            Run("^C_tzgl s A1 ");

            Assert.True(Layouts.Contains("A1"));
            Assert.Equal("A1", LayoutManager.Current.CurrentLayout);
            Assert.True(Document.GetDocModelByTitle("A1").IsShow);
        }

        [Fact]
        public void DeleteRemovesLayoutAndNodeButKeepsLastSheet()
        {
            Run("^C_tzgl N A1 ");
            Run("^C_tzgl N A2 ");

            Run("^C_tzgl D A1 ");
            Assert.False(Layouts.Contains("A1"));
            Assert.Equal(new[] { "A2" }, WorkSheets);

            LayoutManager.Current.DeleteLayout("Layout1");
            Assert.Contains("必须有个图纸窗口显示", Run("^C_tzgl D A2 "));
            Assert.True(Layouts.Contains("A2"));
            Assert.Equal(new[] { "A2" }, WorkSheets);

            // 一层 sits under node 00010001, not 00010006, and D removes it from there as well.
            Run("^C_tzgl D 一层 ");
            Assert.DoesNotContain(Document.GetDocModel("00010001").Children, d => d.Title == "一层");
        }

        [Fact]
        public void RenameRenamesLayoutAndNodeButNotModel()
        {
            Run("^C_tzgl N A1 ");

            Run("^C_tzgl R A1 B1 ");
            Assert.Equal(new[] { "B1" }, WorkSheets);
            Assert.True(Layouts.Contains("B1"));
            Assert.False(Layouts.Contains("A1"));

            Assert.Contains("Model名称不能修改", Run("^C_tzgl R Model "));
            Assert.NotNull(Document.GetDocModelByTitle("Model"));
        }
    }
}
