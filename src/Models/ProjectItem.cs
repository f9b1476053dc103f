using System.Collections.Generic;

namespace ESAnywhere.Models
{
    ///<Summary>
    ///task details
    ///</Summary>
    public class TaskItem
    {
        /// <summary>
        /// Public fields rather than properties, unlike ProjectItem.
        /// </summary>
        public int TaskID;
        public string TaskName;
    }

    ///<Summary>
    ///project details with tasks
    ///</Summary>
    public class ProjectItem
    {
        public int ProjectID { get; set; }
        public string ProjectName { get; set; }
        public IList<TaskItem> Tasks { get; set; }

    }
}
