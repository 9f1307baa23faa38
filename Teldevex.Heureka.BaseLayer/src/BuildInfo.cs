/*
 * When an assembly was built. The SDK writes a hash, not a time, into the PE header of a
 * deterministic build, so the time is that of the assembly file, which the build writes.
 */
using System;
using System.IO;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer
{
    public static class BuildInfo
    {
        public static DateTime GetBuildTimestamp(Assembly assembly)
        {
            return File.GetLastWriteTime(assembly.Location);
        }
    }
}
