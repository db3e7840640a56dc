/*
 * Plain list of path strings serialized inside Settings; AppConfig keeps it free of exact
 * duplicates.
 */
using System;
using System.Collections.Generic;

namespace MelsaRa.DiskStat.LibEngine.DataStructures
{
    [Serializable]
    public class AnalysisFiles : List<string>
    {

    }
}
