/*
 * Data shapes for a per-date status map. ESTimeEntryStatus keeps the date as a DateTime, while
 * ESTimeStatus, which ESTimeEntryStatusList holds, keeps it as a string.
 */
using System;
using System.Collections.Generic;

namespace ESAnywhere.Models
{
    public class ESTimeEntryStatus
    {
        public DateTime MappingDate { get; set; }
        public int MapValue { get; set; }
    }

    public class ESTimeEntryStatusList
    {
        public List<ESTimeStatus> EntryStatusList { get; set; }

    }
    public class ESTimeStatus
    {
        public string MappingDate { get; set; }
        public int MapValue { get; set; }
    }
}
