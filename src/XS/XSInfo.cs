/*
 * Holds a program's name, author, description and launch path, set once by the constructor and
 * exposed through read-only properties; XSettings.ProgramInfo reads and writes it as
 * ProgramInfo.xbt.
 */
using BaseTools.Configuration;

namespace BaseTools.XS
{
    public class XSInfo
    {
        private string name;
        private string author;
        private string description;
        private string launch;
        public XSInfo(string name, string author, string description, string launch)
        {
            this.name = name;
            this.author = author;
            this.description = description;
            this.launch = launch;
        }
        public string Name { get{return name;}}
        public string Author { get { return author; } }
        public string Description { get { return description; } }
        public string Launch { get { return launch; } }
    }
}
