// Stand-in for CPDF, the main class of DynaPDF's .NET interface (a commercial PDF library that no
// registry here serves), with only the members that the files in 003_DynaPDF call.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace DynaPDF
{
    public class CPDF
    {
        private static int s_Instances;
        private readonly IntPtr m_Instance = new IntPtr(Interlocked.Increment(ref s_Instances));

        /// <summary>
        /// The handle that identifies this instance to the engine; never zero.
        /// </summary>
        public IntPtr GetPDFInstance()
        {
            return m_Instance;
        }

        /// <summary>
        /// Fills the marshalled form of Parms. ExcludeCS is copied to native memory, which the caller
        /// frees with Marshal.FreeHGlobal; with nothing to exclude it stays zero. Unicode is kept for
        /// the caller's signature: these parameters hold no strings.
        /// </summary>
        public void GetOptimizeParams(TOptimizeParams Parms, bool Unicode, ref TOptimizeParams_I Out)
        {
            Out = new TOptimizeParams_I();
            if (Parms != null && Parms.ExcludeCS != null && Parms.ExcludeCS.Length > 0)
            {
                Out.ExcludeCSCount = Parms.ExcludeCS.Length;
                Out.ExcludeCS = Marshal.AllocHGlobal(Parms.ExcludeCS.Length * sizeof(int));
                Marshal.Copy(Parms.ExcludeCS, 0, Out.ExcludeCS, Parms.ExcludeCS.Length);
            }
        }
    }
}
