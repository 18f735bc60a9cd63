/*
 * Plain holder for a local report's name, job, date and XML name, all settable strings.
 */
namespace SymeTra.Controls.Data
{
    public class LocalReportInfo
    {
        public string Name { get; set; }
        public string Job { get; set; }
        public string Date { get; set; }
        public string XmlName { get; set; }

        public LocalReportInfo()
        {
        }
    }
}
