/*
 * Tests the style library module against Library.db in the Library folder under the app base
 * directory. It covers the class tree, class edits, item lists, the choice of library drawing file
 * and the action event. Rows are inserted straight into T_CLASS with Dapper over SQLite, and every
 * path in _files is deleted in Dispose after each test. File.Delete does not throw for a missing
 * file, so listing a file that a failing test never created does no harm.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using BIMLib.Models;
using BIMLib.Modules;
using Dapper;
using Xunit;

namespace BIMLib.Tests
{
    /// <summary>
    /// 样式库，用发布的 Library.db 的副本，放在 Library.cs 打开的位置
    /// </summary>
    public class LibraryTests : IDisposable
    {
        private static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string _db = Base + "Library\\Library.db";
        private readonly List<string> _files = new List<string>();

        public LibraryTests()
        {
            File.Copy(Path.Combine(Base, "Library", "Library.db"), _db, true);
            _files.Add(_db);
        }

        public void Dispose()
        {
            _files.ForEach(File.Delete);
        }

        /// <summary>
        /// Title is set to the id, so Titles() can be compared against ids; CanDelete is always 1.
        /// </summary>
        private void AddClass(string id, string parentId, int type, int styleType, int orderIndex)
        {
            using (var conn = new SQLiteConnection("Data Source=" + _db))
            {
                conn.Execute("insert into T_CLASS (Id, ParentID, Title, Type, StyleType, CanDelete, OrderIndex) values (@id, @parentId, @id, @type, @styleType, 1, @orderIndex)",
                    new { id, parentId, type, styleType, orderIndex });
            }
        }

        private static string[] Titles(ObservableCollection<LibraryClassModel> list) => list.Select(c => c.Title).ToArray();

        [Fact]
        public void ClassTreeHoldsChosenTypeInOrder()
        {
            // b and c go under the existing row aa, whose tree node is titled 样式. c has the lower
            // OrderIndex, so it is listed before b, and x, with type 1, stays out of the tree.
            AddClass("b", "aa", 0, 0, 2);
            AddClass("c", "aa", 0, 0, 1);
            AddClass("d", "c", 0, 0, 1);
            AddClass("x", null, 1, 0, 0);

            var tree = Library.GetLibraryClassList();

            Assert.Equal(new[] { "样式" }, Titles(tree));
            Assert.Equal(new[] { "c", "b" }, Titles(tree[0].Children));
            Assert.Equal(new[] { "d" }, Titles(tree[0].Children[0].Children));
        }

        [Fact]
        public void NewRenameAndDeleteClassShowInTree()
        {
            var added = Library.NewLibraryClass("aa", 3);
            var node = Library.GetLibraryClassById(Library.GetLibraryClassList(), added.Id);
            Assert.Equal(("新类别", 3, "aa"), (node.Title, node.StyleType, node.ParentID));

            Library.ReClassName(added.Id, "门");
            Assert.Equal("门", Library.GetLibraryClassById(Library.GetLibraryClassList(), added.Id).Title);

            Library.DeleteLibraryClass(added.Id);
            Assert.Null(Library.GetLibraryClassById(Library.GetLibraryClassList(), added.Id));
        }

        [Fact]
        public void ItemsAreListedWithTheirClassStyleType()
        {
            AddClass("c", "aa", 0, 5, 1);
            Library.NewLibraryItem(new LibraryModel { Id = "i1", ClassID = "c", Name = "门1", ObjectName = "M1", FileName = "Library00000001.dwg" });
            // i2 points at a class id that has no row, so GetLibraryList leaves it out, yet a
            // lookup by object name still finds it.
            Library.NewLibraryItem(new LibraryModel { Id = "i2", ClassID = "gone", Name = "窗1", ObjectName = "W1" });

            var item = Assert.Single(Library.GetLibraryList());

            Assert.Equal(("i1", 5, "Library00000001.dwg"), (item.Id, item.StyleType, item.FileName));
            Assert.Equal("门1", Library.GetLibraryById("i1").Name);
            Assert.Equal("i2", Library.GetLibraryByObjectName("W1").Id);
        }

        [Fact]
        public void DwgFileIsHighestUnder8MBThenNextFromTemplate()
        {
            var highest = Path.Combine(Base, "Library", "Library00000003.dwg");
            var template = Base + "Templates\\Library.dwg";
            var next = Base + "Library\\Library00000004.dwg";
            _files.AddRange(new[] { highest, template, next });
            File.WriteAllText(highest, "");
            File.WriteAllText(template, "LINE 0 0 0 1 1 0 1");

            Assert.Equal(highest, Library.GetLibraryDwgFileName());

            // 8 × 1024 × 1024 + 1 = 8388609 bytes, one byte over 8 MiB. The highest file no longer
            // qualifies, so the next number, 00000004, is made as a copy of the template.
            using (var stream = File.OpenWrite(highest)) stream.SetLength(8 * 1024 * 1024 + 1);
            Assert.Equal(next, Library.GetLibraryDwgFileName());
            Assert.Equal("LINE 0 0 0 1 1 0 1", File.ReadAllText(next));
        }

        [Fact]
        public void LibraryActionGivesFullPathUnderLibraryFolder()
        {
            (int, string, string) raised = default;
            LibraryActionEventHander handler = (styleType, styleName, dwgFileName) => raised = (styleType, styleName, dwgFileName);
            Library.LibraryActionEventHander += handler;
            try
            {
                Library.LibraryAction(2, "M1", "Library00000001.dwg");
            }
            finally
            {
                // The event is static, so the handler is removed even when the call fails;
                // otherwise it would stay attached and fire in other tests.
                Library.LibraryActionEventHander -= handler;
            }

            Assert.Equal((2, "M1", Base + "Library\\Library00000001.dwg"), raised);
        }
    }
}
