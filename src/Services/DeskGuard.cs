namespace ObdaRio.Web.Services;

// Counts wrong passwords at the owner's desk, per key. After five in a row the key is
// locked for fifteen minutes. The count is kept on the server, so closing the page — or
// sending a fresh empty form — does not buy another round.
public class DeskGuard
{
    private const int MaxFails = 5;
    private static readonly TimeSpan LockFor = TimeSpan.FromMinutes(15);

    private readonly Lock _gate = new();
    /// <summary>
    /// Kept only in this object's memory, so counts start afresh when the process restarts.
    /// </summary>
    private readonly Dictionary<string, Attempt> _attempts = new(StringComparer.Ordinal);

    public bool IsLocked(string key, out TimeSpan remaining)
    {
        lock (_gate)
        {
            // An expired entry is left in place; Fail starts its count again.
            if (_attempts.TryGetValue(key, out var attempt) && attempt.LockedUntil > DateTime.UtcNow)
            {
                remaining = attempt.LockedUntil - DateTime.UtcNow;
                return true;
            }

            remaining = TimeSpan.Zero;
            return false;
        }
    }

    public void Fail(string key)
    {
        lock (_gate)
        {
            var attempt = _attempts.GetValueOrDefault(key);
            // After a lock has run out, the next wrong password starts again at one, not at six.
            if (attempt.LockedUntil <= DateTime.UtcNow && attempt.Fails >= MaxFails)
            {
                attempt = default;
            }

            // A wrong password during a lock still counts and pushes the end of the lock fifteen
            // minutes on.
            attempt.Fails++;
            if (attempt.Fails >= MaxFails)
            {
                attempt.LockedUntil = DateTime.UtcNow.Add(LockFor);
            }

            // Attempt is a struct, so the changed copy has to be written back.
            _attempts[key] = attempt;
        }
    }

    public void Reset(string key)
    {
        lock (_gate)
        {
            _attempts.Remove(key);
        }
    }

    /// <summary>
    /// A missing key reads as default: no fails and a lock time in the past.
    /// </summary>
    private struct Attempt
    {
        public int Fails;
        public DateTime LockedUntil;
    }
}
