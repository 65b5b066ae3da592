// 示例主程序：在 CAD 主程序替身中新建图形，加载 BIMLib，再把标准输入的每一行交给命令行。
using System;
using IntelliCAD.ApplicationServices;
using Application = IntelliCAD.ApplicationServices.Core.Application;

var doc = Application.DocumentManager.Add("");
try
{
    new BIMLib.Modules.Plugin().Initialize();
}
catch (Exception ex)
{
    CommandLine.Report(ex);
}
string line;
while ((line = Console.ReadLine()) != null)
{
    doc.SendStringToExecute(line + "\n", true, false, true);
}
