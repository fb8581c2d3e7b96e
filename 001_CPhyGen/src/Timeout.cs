/*
 * Measures wall-clock time since the last Start call and reports whether the millisecond limit has
 * passed.
 */
using System;
using System.Threading;

public class Timeout
{
    private int m_timeout;

    private DateTime m_dt = DateTime.Now;
	// Constructor
	public Timeout(int ms)
	{
        Start(ms);
	}
    public void Start(int ms)
    {
        m_timeout = ms;
        m_dt = DateTime.Now;
    }

    public bool Expired()
    {
        TimeSpan ts = DateTime.Now - m_dt;
        // A limit of zero or less never expires.
        return (m_timeout > 0 && ts.TotalMilliseconds > m_timeout);
    }

}
