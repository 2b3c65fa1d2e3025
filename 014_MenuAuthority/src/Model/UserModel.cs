/*
 * Holds one user's account fields, with both a single UserGroupNo and a ListUserGroupNo list, so a
 * user can carry one or several group numbers.
 */
using System.Collections.Generic;

namespace MenuAuthority.Model
{
    public class UserModel
    {
        public string UserNo { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string UserNickName { get; set; }
        public string Notes { get; set; }
        public int IsValid { get; set; }
        public string UserGroupNo { get; set; }
        /// <summary>
        /// Nothing here initializes this list, so it stays null until a caller assigns it.
        /// </summary>
        public List<string> ListUserGroupNo { get; set; }
        public string CardNo { get; set; }
    }
}
