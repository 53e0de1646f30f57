using System;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.User
{
    public interface IUserService
    {
        string GetUserID();
    }

    public class UserService : AbstractService, IUserService
    {
        private const string USER_ID = "user_id";

        [ServiceDependency(typeof(IPersistencyService))]
        private readonly IPersistencyService persistenceService;

        public UserService() : base(null) {}

        //
        //  The id is made on first use and kept in the DB, so it stays the same until the data is deleted.
        //
        public string GetUserID()
        {
            if (!persistenceService.HasKey(USER_ID))
            {
                persistenceService.SetString(USER_ID, Guid.NewGuid().ToString(), true);
            }
            return persistenceService.GetString(USER_ID, null);
        }
    }
}
