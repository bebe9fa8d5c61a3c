/*
 * Four-part version number compared lexicographically, part by part. Messages use it to pick wire
 * layouts, e.g. whether a unit string is present.
 */
using System;

namespace RALROVO.SoftPLC.DataAccess.Server
{
	public struct RemoteVersion
	{
		public int Version1;
		public int Version2;
		public int Version3;
		public int Version4;

		public RemoteVersion(int v1, int v2, int v3, int v4)
		{
			this.Version1 = v1;
			this.Version2 = v2;
			this.Version3 = v3;
			this.Version4 = v4;
		}

		public static RemoteVersion DontCareRemoteVersion
		{
			get
			{
				return new RemoteVersion(0, 0, 0, 0);
			}
		}

		public override string ToString()
		{
			return String.Format("{0}.{1}.{2}.{3}", this.Version1, this.Version2, this.Version3, this.Version4);
		}

		public static bool operator<(RemoteVersion x, RemoteVersion y)
		{
			if (x.Version1 < y.Version1)
				return true;
			else if (x.Version1 == y.Version1)
			{
				if (x.Version2 < y.Version2)
					return true;
				else if (x.Version2 == y.Version2)
				{
					if (x.Version3 < y.Version3)
						return true;
					else if (x.Version3 == y.Version3)
					{
						if (x.Version4 < y.Version4)
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Mirror of &lt; with each comparison reversed.
		/// </summary>
		public static bool operator>(RemoteVersion x, RemoteVersion y)
		{
			if (x.Version1 > y.Version1)
				return true;
			else if (x.Version1 == y.Version1)
			{
				if (x.Version2 > y.Version2)
					return true;
				else if (x.Version2 == y.Version2)
				{
					if (x.Version3 > y.Version3)
						return true;
					else if (x.Version3 == y.Version3)
					{
						if (x.Version4 > y.Version4)
							return true;
					}
				}
			}
			return false;
		}
	}
}
