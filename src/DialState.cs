/*
 * Lists the phases a call can be in, from idle to ended.
 */
namespace Lanvetro.LongDistance
{
    public enum DialState { None, Ringing, InCall, CallEnd };
}
