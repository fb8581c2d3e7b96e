/*
 * Treats a file held open with no sharing as a lock on an integer id. The file lives in the parent
 * folder of the common application data path and is named from the base name plus the id.
 * AcquireSema creates and holds the file open. ReleaseSema closes it, deletes it and drops the
 * entry from m_curSemas. Id 0 always counts as held and is never stored. ReleaseSema(-1) releases
 * every entry and runs from the finalizer.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;

namespace BelriTia
{
	public class FileSemas
	{
		// variables
		protected string		m_fnBase;
		protected 	List<SemaDesc>	m_curSemas;

		public FileSemas()
		{
			Init("Sema");
		}

		public FileSemas(string fnBase)
		{
			Init(fnBase);
		}

		~FileSemas()
		{
			ReleaseSema(-1);
		}

		void Init(string fnBase)
		{
			m_fnBase = fnBase;
			m_curSemas = new List<SemaDesc>();
			m_curSemas.Clear();
		}

		public bool HaveSema(int id)
		{
			if (id == 0)
				return true;

			foreach (SemaDesc semaDesc in m_curSemas)
				if (id == semaDesc.id)
					return true;

			return false;
		}

		public bool AcquireSema(int id)
		{
			if (HaveSema(id))
				return true;

			string fn = Directory.GetParent(Application.CommonAppDataPath).FullName + "\\" + m_fnBase + id.ToString();

			// A leftover file can be deleted only if no open handle still holds it, so an id
			// already held elsewhere makes this return false.
			if (File.Exists(fn))
			{
				try
				{
					File.Delete(fn);
				}
				catch
				{
					return false;
				}
			}

			SemaDesc semaDesc = new SemaDesc();
			try
			{
				// CreateNew with FileShare.None fails if another opener recreated the file after
				// the delete above.
				semaDesc.fs = File.Open(fn, FileMode.CreateNew, FileAccess.Write, FileShare.None);
			}
			catch
			{
				return false;
			}

			semaDesc.id = id;
			semaDesc.fn = fn;

			m_curSemas.Add(semaDesc);

			return true;
		}

		public void ReleaseSema(int id)
		{
			if (id == 0)
				return;

			for (int i = 0; i < m_curSemas.Count; i++)
			{
				SemaDesc semaDesc = m_curSemas[i];

				// An id of -1 matches every entry, so all held files are closed and deleted.
				if (id == semaDesc.id || id == -1)
				{
					semaDesc.fs.Close();
					try
					{
						File.Delete(semaDesc.fn);
					}
					finally
					{
						m_curSemas.Remove(semaDesc);
						// Remove shifts later entries down one slot, and stepping i back keeps the
						// next entry from being skipped.
						i--;
					}
				}
			}
		}

		public List<int> GetSemas()
		{
			List<int> rets = new List<int>();
			for (int i = 0; i < m_curSemas.Count; i++)
			{
				SemaDesc semaDesc = m_curSemas[i];
				rets.Add(semaDesc.id);
			}
			return rets;
		}
	}
}
