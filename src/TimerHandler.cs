using UnityEngine;

/// <summary>
/// Handle identifying a timer.
/// Allows to simply check if a timer is valid and to invalidate it.
/// </summary>
public class TimerHandler
{
   
    private  int m_Id = -1;
    /// <summary>
    /// Ids are shared by all handles and only go up, so re-validating gives a new id each time.
    /// </summary>
    private static int s_NextId = 0;

    /// <summary>
    /// Verify if this a valid timer.
    /// </summary>
    /// <returns></returns>
    public bool IsValid()
    {
        // -1 is kept for invalid; MakeValid starts at 0, so it never produces -1 unless the
        // counter overflows.
        return m_Id != -1;
    }

    /// <summary>
    /// Mark this timer as valid
    /// </summary>
    public void MakeValid()
    {
        m_Id = s_NextId++;
    }

    /// <summary>
    /// Mark this timer as invalid.
    /// </summary>
    public void Invalidate()
    {
		
        m_Id = -1;
    }
}
