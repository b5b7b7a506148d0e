namespace PelvovelGuard
{
	/// <summary>
	/// Value guard used by N5Inven: every read and write goes through Get and Set. The value is
	/// kept plainly; Get before any Set gives default(T).
	/// </summary>
	public class CSecureVar<T>
	{
		T m_Value;

		public CSecureVar()
		{
		}

		public CSecureVar(T inValue)
		{
			Set(inValue);
		}

		public T Get()
		{
			return m_Value;
		}

		public void Set(T inValue)
		{
			m_Value = inValue;
		}
	}
}
