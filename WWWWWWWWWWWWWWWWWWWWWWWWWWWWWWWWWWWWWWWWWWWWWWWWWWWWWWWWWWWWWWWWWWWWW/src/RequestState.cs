/*
 * Request states stored as int, where a default-initialized value reads as None and Unknown stands
 * apart at 255.
 */
namespace WWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWW
{
    internal enum RequestState : int
    {
        None = 0,
        Pending = 1,
        Active = 2,
        Completed = 3,
        Failed = 4,
        Cancelled = 5,
        Unknown = 255,
    }
}
