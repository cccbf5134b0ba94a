/*
 * Declares four named values: Normal, AtResponse, Mine and Message.
 */
using System.Windows;

namespace Module.LiveShow
{
    public enum InteractionRecordMode
    {
        Normal,
        AtResponse,
        Mine,
        Message
    }
}
