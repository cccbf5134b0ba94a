/*
 * Declares a check that turns a code string into a Security and reports whether it succeeded.
 */
using Weldalio.Core;


namespace Annotations
{
  internal interface ISecurityValidator
  {
    bool TryValidate(string code, out Security security);
  }
}
