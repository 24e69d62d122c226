/*
 * Throws five licence exceptions one after another, catches each in a clause for its exact type
 * and prints its type name, message and inner message; the method returns 0 once all five have
 * been handled.
 */
using System;
using BelnoLix;

namespace Examples
{
    /// <summary>A caller that throws each licence failure and catches each by its own type.</summary>
    internal static class BelnoLixExample
    {
        public static int Run(string[] args)
        {
            // Only the last failure carries an inner exception, so it is the one printed line that
            // shows an inner message instead of "none".
            var failures = new Action[]
            {
                () => throw new LicenseExpiredException("The licence expired."),
                () => throw new LicenseDisabledException("The licence is disabled."),
                () => throw new SerialKeyNotFoundException("No serial key was found."),
                () => throw new ShareCodeNotFoundException("No share code was found."),
                () => throw new FulfillmentNotFoundException("No fulfillment was found.",
                    new InvalidOperationException("The licence server did not answer.")),
            };
            foreach (var fail in failures)
            {
                // Each delegate always throws. The catch clauses are tried in order, and the first
                // one whose type matches handles the exception.
                try { fail(); }
                catch (LicenseExpiredException e) { Print(e); }
                catch (LicenseDisabledException e) { Print(e); }
                catch (SerialKeyNotFoundException e) { Print(e); }
                catch (ShareCodeNotFoundException e) { Print(e); }
                catch (FulfillmentNotFoundException e) { Print(e); }
            }
            return 0;
        }

        private static void Print(Exception e) =>
            Console.WriteLine($"{e.GetType().Name}: {e.Message} (inner: {e.InnerException?.Message ?? "none"})");
    }
}
