// 替身：代替 CAD 主程序（IntelliCAD 及其 Teigha 图形数据库）的运行时部分，只有本项目调用的成员。
using System;
using System.Collections.Generic;

namespace Teigha.Runtime
{
    /// <summary>
    /// 主程序加载插件时创建并初始化的入口类
    /// </summary>
    public interface IExtensionApplication
    {
        void Initialize();

        void Terminate();
    }

    /// <summary>
    /// 注册命令行命令
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }

    public class RXClass
    {
        public RXClass(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class RXObject : IDisposable
    {
        /// <summary>
        /// Releases nothing here, whereas the Teigha RXObject frees its native object on Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class RxVariant
    {
        public RxVariant(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    /// <summary>
    /// 设备属性字典
    /// </summary>
    public class Dictionary : RXObject
    {
        private readonly Dictionary<string, RxVariant> _values = new Dictionary<string, RxVariant>();

        public bool Contains(string key) => _values.ContainsKey(key);

        public void AtPut(string key, RxVariant value) => _values[key] = value;
    }

    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    public class DynamicLinker
    {
        /// <summary>
        /// 只有图形模块：任何模块名都给出一个不绘图的图形模块
        /// </summary>
        public RXObject LoadModule(string moduleName, bool silent, bool addReference) => new Teigha.GraphicsSystem.GsModule();
    }
}
