/*
 * Declares the program's calls into five native libraries, each returning bool and marshaling
 * strings as ANSI. Two of them write into a caller-supplied buffer; the other three return their
 * text through an out StringBuilder.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using ValteVel.Services;

namespace ValteVel
{
    internal class XLib
    {
        /// <summary>
        /// Each calling convention must match how its library exports the function, or the stack is
        /// left unbalanced. For S1call and DoPOSTransaction, the caller allocates the output
        /// buffer, passes its size, and reads the reply from it.
        /// </summary>
        [DllImport("XSignB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool S1call(int cmd, string inputString, int outputStringBufferSize, IntPtr outputStringBuffer);

        [DllImport("S1Cardlink.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern bool DoTransaction(int cmd, string inputString, out StringBuilder outStringBuilder);

        [DllImport("S1Epay.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern bool DoEpayTransaction(int cmd, string inputString, out StringBuilder outStringBuilder);

        [DllImport("XPOS.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool DoPOSTransaction(string inputString, int outputStringBufferSize, IntPtr outputStringBuffer);

        [DllImport("S1OposConnector.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern bool S1OposCall(int cmd, string inputString, out StringBuilder outStringBuilder);
        
    }
}
