/*
 * Overwrites the profile and login properties of one CredentialClass with those of another,
 * changing the first argument in place.
 */
using ZentaRa.AppPages.ModelClass;

namespace ZentaRa.AppPages.DefaultClass.Adapter
{
    public class CredentialAdapter
    {
        /// <summary>
        /// DocumentId is not among the copied properties, so first keeps its own DocumentId.
        /// </summary>
        public CredentialClass ConvertCredentialInCredential(CredentialClass first,CredentialClass second)
        {
            first.Code = second.Code;
            first.User_DocumentId = second.User_DocumentId;
            first.Image = second.Image;
            first.Account_Type = second.Account_Type;
            first.Name = second.Name;
            first.Surname = second.Surname;
            first.Email = second.Email;
            first.Password = second.Password;
            first.IsLogin =second.IsLogin;
            first.IsAdminLogin = second.IsAdminLogin;
            return first;
        }
    }
}
