/*
 * Carries three public string options for page inspection, each null until assigned.
 */
using System.ComponentModel.DataAnnotations;

namespace Weldalio.Sdk
{
    public class InspectPageOptions
    {
        public string WindowTarget;
        public string StructureMode;
        public string FilterType;

        public InspectPageOptions()
        {
        }

    }
}
