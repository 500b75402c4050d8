/*
 * Tells a local variable from a method argument; Local is 0 and Arg is 1.
 */
using System.Reflection.Emit;

using System.Diagnostics.CodeAnalysis;

namespace MsgPack.Compiler
{
    public enum VariableType
    {
        // ローカル変数
        Local,
        // 引数
        Arg
    }
}
