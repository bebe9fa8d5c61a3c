/*
 * License state: whether it is authorized, the authorization type, license number and a free-text
 * comment.
 */
namespace RALROVO.SoftPLC.DataAccess
{
	public struct LicenseInfo
	{
		public bool						Authorized;
		public string					AuthorizationType;
		public string					LicenseNumber;
		public string					Comment;
	}
}
