namespace ESAnywhere.Models
{
    /// <summary>
    /// The signed-in employee, as the login service answers.
    /// </summary>
    public class Authentication
    {
        public string ResourceID { get; set; }

        public string ResourceName { get; set; }

        public bool isIndie { get; set; }

        public bool EmpImageExists { get; set; }

        public int CompID { get; set; }
    }
}
