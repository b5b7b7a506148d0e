namespace NorionGuard
{
	/// <summary>
	/// Value guard used by N5GameMaster and N5EnemyForce; same behaviour as PelvovelGuard's.
	/// </summary>
	public class CSecureVar<T> : PelvovelGuard.CSecureVar<T>
	{
		public CSecureVar()
		{
		}

		public CSecureVar(T inValue) : base(inValue)
		{
		}
	}
}
