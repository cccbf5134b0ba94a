using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    public static class ValidatorHelper
    {
        /// <summary>
        /// Returns true with target null when every rule passes.
        /// </summary>
        public static bool TryGetIsValid(DependencyObject parent, out DependencyObject target)
        {
            target = null;
            // Only locally set values are enumerated; a binding set on an element is one of them.
            var localValues = parent.GetLocalValueEnumerator();

            while (localValues.MoveNext())
            {
                var entry = localValues.Current;

                if (BindingOperations.IsDataBound(parent, entry.Property))
                {
                    var binding = BindingOperations.GetBinding(parent, entry.Property);

                    // The null check skips properties bound through something other than a plain
                    // Binding, such as a MultiBinding.
                    if (binding != null && binding.ValidationRules.Any())
                    {
                        foreach (var rule in binding.ValidationRules)
                        {
                            // Rules run on the property's current target value rather than the
                            // source, and with a null culture.
                            var result = rule.Validate(parent.GetValue(entry.Property), null);
                            if (!result.IsValid)
                            {
                                var expression = BindingOperations.GetBindingExpression(parent, entry.Property);
                                // MarkInvalid attaches the error, so Validation.HasError and the
                                // error template react as they would to a normal validation
                                // failure.
                                Validation.MarkInvalid(expression, new ValidationError(rule, expression, result.ErrorContent, null));
                                target = parent;
                                return false;
                            }
                        }
                    }
                }
            }

            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i != count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // Each recursive call resets target. It ends null after an all-valid child and
                // holds the failing element otherwise, so a failure deep in the tree is reported
                // to the top caller.
                if (!TryGetIsValid(child, out target))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The same walk; on a failure, message takes the failing rule's error text (the formula
        /// editor shows it).
        /// </summary>
        public static bool TryGetIsValid(DependencyObject parent, out DependencyObject target, ref string message)
        {
            if (TryGetIsValid(parent, out target))
                return true;
            // When target has no error content, message keeps the value the caller passed in.
            message = Validation.GetErrors(target).FirstOrDefault()?.ErrorContent?.ToString() ?? message;
            return false;
        }
    }
}
