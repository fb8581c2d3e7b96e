using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;

namespace BelriTia
{
	/// <summary>
	/// Tracks the device ids this process has claimed through file semaphores, with the list [0]
	/// meaning offline.
	/// </summary>
	public class PELNOFENCommSupport : FileSemas
	{
		// variables
		public PELNOFENComm							m_pelnofenComm = new PELNOFENComm();
		private	List<int>						m_curDevList = new List<int>();

		public PELNOFENCommSupport()
		{
			m_fnBase = "CPhyGenSema";
			m_curDevList.Add(0);
		}

		/// <summary>
		/// Index 0 always exists, because every path that clears the list adds at least one id
		/// back.
		/// </summary>
		public bool IsOffline()
		{
			return m_curDevList[0] == 0;
		}

		public int GetFirstDev()
		{
			if (m_curDevList.Count == 0)
				return 0;
			return m_curDevList[0];
		}

		public List<int> GetCurDevList()
		{
			List<int> rets = new List<int>();
			foreach (int i in m_curDevList)
				rets.Add(i);
			return rets;
		}

		/// <summary>
		/// keepIDs are skipped so that devices carried into a new list keep their locks.
		/// </summary>
		public void ReleaseCurDevList(int[] keepIDs)
		{
			foreach (int semaID in m_curDevList)
				if (!keepIDs.Contains(semaID))
					ReleaseSema(semaID);
			m_curDevList.Clear();
			m_curDevList.Add(0);
		}

		/// <summary>
		/// All or nothing: if any new id cannot be locked, the ids locked in this call are released
		/// and the current list stays unchanged.
		/// </summary>
		public bool AcquireCurDevList(params int[] devIDs)
		{
			List<int> acqDevIDs = new List<int>();
			acqDevIDs.Clear();

			// first try to acquire all the new Semas
			foreach (int devID in devIDs)
			{
				if (!HaveSema(devID))
				{
					if (AcquireSema(devID))
					{	// We acquired it
						acqDevIDs.Add(devID);
					}
					else
					{	// Couldn't acquire one, release them all and go offline
						foreach (int releaseID in acqDevIDs)
						{
							ReleaseSema(releaseID);
						}
						return false;
					}
				}
			}

			// Release all the devices off the current list that aren't in the new list
			ReleaseCurDevList(devIDs);

			m_curDevList.Clear();
			foreach (int devID in devIDs)
				m_curDevList.Add(devID);
			if (m_curDevList.Count == 0)
				m_curDevList.Add(0);
			return true;
		}
	}
}
