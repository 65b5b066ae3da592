/*
 * Models the document tree shown in the project panel, where each node holds its own children and
 * every lookup searches the whole subtree below it. Descendants walks that subtree with an
 * explicit stack instead of recursion, and the Get methods filter that walk. Only Title and IsShow
 * raise PropertyChanged, so bound views don't see later changes to the other properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace BIMLib.Models
{
    /// <summary>
    /// 文档树结构模型
    /// </summary>
    public class DocModel : INotifyPropertyChanged
    {
        private string _title;
        private bool? _isShow;
        public event PropertyChangedEventHandler PropertyChanged;
        public string Title
        {
            get { return _title; }
            set {
                _title = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Title"));
            } }
        public string Id { get; set; }
        public string ParentId { get; set; }

        public string Icon { get; set; }

        public string Type { get; set; }

        public bool? IsShow {
            get { return _isShow; }
            set {
                _isShow = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsShow"));
            } }

        public bool IsEnabled { get; set; }

        public bool IsExpanded { get; set; }

        public long LayoutID { get; set; }

        public string Property { get; set; }

        public ObservableCollection<DocModel> Children { get; set; }

        public List<DocModel> GetDocByType(string type)
        {
            // Returns an empty list, not null, when no node has the type.
            return this.Descendants().Where(d => d.Type == type).ToList();
        }

        public DocModel GetFloorModel()
        {
            // Throws InvalidOperationException when no node has type FS, unlike the Id and Title
            // lookups, which return null.
            return this.Descendants().First(d => d.Type == "FS");
        }

        public DocModel GetDocByID(string id)
        {
            try
            {
                // The catch turns First's no-match exception into null.
                return this.Descendants().First(d => d.Id == id);
            }
            catch 
            { return null; }
        }

        public DocModel GetDocByTitle(string title)
        {
            // A request for "Model" is matched against the node titled 模型.
            if (title == "Model") title = "模型";
            try
            {
                return this.Descendants().First(d => d.Title == title);
            }
            catch
            { return null; }
        }
    }

    public static class DocModelExtensions
    {
        public static IEnumerable<DocModel> Descendants(this DocModel root)
        {
            // Pre-order walk: a node is yielded before its children, and children are pushed in
            // list order, so siblings come out last-first. Example: a root with children [A, B]
            // yields root, then B and B's subtree, then A, so First returns B's match over A's.
            var nodes = new Stack<DocModel>(new[] { root });
            while (nodes.Any())
            {
                DocModel node = nodes.Pop();
                yield return node;
                // A null Children collection is treated as a leaf.
                if (node.Children != null) foreach (var n in node.Children) nodes.Push(n);
            }
        }
    }
}
