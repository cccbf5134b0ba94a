/*
 * Base for context data, holding a Current link, component ids and keyed items; subclasses supply
 * Copy and IsEmpty.
 */
using System.Collections.Generic;

namespace GalvoLin
{
	public abstract class ContextData
	{
		public ContextData Current { get; set; } = null;
		public List<int> ComponentIds { get; } = new List<int>();
		public Dictionary<ContextDataItem, object> Items { get; set; } = new Dictionary<ContextDataItem, object>();
		public abstract ContextData Copy();

		public abstract bool IsEmpty { get; }
	}
}
