/*
 * Pairs a fixed numeric field id with a mutable string value. The catalog in BratenorFields keeps
 * one shared instance per id.
 */
namespace Weldalio.Bratenor
{
    public class BratenorField
        {
            /// <summary>
            /// Starts as the empty string, so reading Value before any assignment yields "" rather
            /// than null.
            /// </summary>
            private string value = string.Empty;
            
            /// <summary>
            /// The id is the field number listed in BratenorFields; it is not checked for uniqueness.
            /// </summary>
            public BratenorField(int id)
            {
                UUID = id;
            }

            private int uuid;

            public int UUID
            {
                get
                {
                    return this.uuid;
                }
                set
                {
                    this.uuid = value;
                }
            }
            
            public string Value
            {
                get
                {
                    return this.value;
                }
                set
                {
                    this.value = value;
                }
            }

            
        }
}
