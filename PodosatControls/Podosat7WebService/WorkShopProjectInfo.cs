// Stand-in for a data contract of the program's web service: the manufacturer's status of a project.
using System;

namespace PodosatControls.Podosat7WebService
{
    public class WorkShopProjectInfo
    {
        public string Proj_ID { get; set; }
        public string Status { get; set; }
        public DateTime? ExpeditionDate { get; set; }
    }
}
