/*
 * A node in a menu tree deserialized from JSON; NodeItems holds child entries and is null for
 * leaves.
 */
using System.Collections.Generic;

namespace Weldalio.Widgets.StarSkyChart.Dto
{
    public class CoordinateMenuItemDto
    {
        public string Header { get; set; }

        public StarSkyMenuType MenuType { get; set; }

        public uint? QuoteFieldId { get; set; }

        public string WenCaiQuestion { get; set; }

        public List<CoordinateMenuItemDto> NodeItems { get; set; }
    }
}
