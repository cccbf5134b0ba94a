/*
 * Value type pairing a DateTime tag with the note's content text.
 */
using System;
namespace Weldalio.Sdk.ModuleModel
{
	public struct StickyNotes
	{
		public DateTime DateTag;

		public string Content;
	}
}
