/*
 * Holds one mission's type, target number, completion flag and display text as plain mutable
 * state; the constructor sets the type and objective, while Completed and Description stay false
 * and null until something sets them.
 */
using System;
using UnityEngine;

public class Mission
{
    protected int m_nObjective;
    protected bool m_bCompleted;
    protected string m_strDescription;

    private EMission m_eType = EMission.Unknown;

    public Mission(EMission type, int objective)
    {
        m_eType = type;
        m_nObjective = objective;
    }

    /////////////////////////////////////////////////////////////////////////

	public EMission Type
	{
		get { return m_eType; }
        set { m_eType = value; }
	}

    public int Objective
    {
        get { return m_nObjective; }
        set { m_nObjective = value; }
    }

    public bool Completed
    {
        get { return m_bCompleted; }
        set { m_bCompleted = value; }
    }

    public string Description
    {
        get { return m_strDescription; }
        set { m_strDescription = value; }
    }
}
