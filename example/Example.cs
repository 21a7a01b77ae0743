using System;
using System.Linq;

namespace FuncForVB
{
    // Does the VB caller's part: calls a FuncMain entry by name with its fields joined by "\x1"
    public class Example
    {
        public static void Main(string[] sArgs)
        {
            // The first argument names the FuncMain method; only the rest become its fields.
            string sParams = string.Join("\x1", sArgs.Skip(1));
            object oResult = typeof(FuncMain).GetMethod(sArgs[0]).Invoke(null, new object[] { sParams });
            Console.WriteLine(oResult);
        }
    }
}
