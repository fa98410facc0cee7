/*
 * Tells a trial limited by elapsed days apart from one limited by runtime minutes.
 */
namespace Licensing
{
    internal enum TrialLimit
    {
        Trial_Days,
        Runtime_Minutes
    }
}
