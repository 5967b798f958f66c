using AxLDD2;
using System;
using System.Linq;
using System.Reflection;

namespace Example
{
    /// <summary>
    /// Does the 1C host's part: creates the control and calls one of its methods by name, e.g.
    /// "Example.exe getDocsStatuses 190000001 2026-12-18", then prints what it returns.
    /// </summary>
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            try
            {
                LDD2 ldd2 = new LDD2();
                MethodInfo method = typeof(LDD2).GetMethod(args[0]);
                Console.WriteLine(method.Invoke(ldd2, args.Skip(1).ToArray<object>()));
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine((e is TargetInvocationException ? e.InnerException : e).Message);
                return 1;
            }
        }
    }
}
