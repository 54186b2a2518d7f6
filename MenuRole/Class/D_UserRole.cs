/*
 * Reads and writes the user, group, membership and rights tables through one dbHelper.DB built
 * from the connstring and DBIP settings. Every change is a single SQL batch with named parameters
 * run through ExecuteScalar, ending in a select whose value is never read. SetUserGroups and
 * SetGroupRights replace a whole set inside one transaction. The delete methods clear dependent
 * rows before the main row, so no mapping or right keeps naming a removed user or group. Rights
 * travel as (MenuNo, RoleNo) pairs, with an empty RoleNo for a plain menu entry.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace MenuRole.Class
{
    /// <summary>Users (t_SYS_User), groups, their members and their rights.</summary>
    public class D_UserRole
    {
        /// <summary>
        /// Group number and name that frm_RoleInit creates and fills with every menu right.
        /// </summary>
        public const string AdminGroup = "Admin";

        private readonly dbHelper.DB db;
        /// <summary>
        /// May be null; Setting then yields null for every key.
        /// </summary>
        private readonly Dictionary<string, string> dicConfig;

        public D_UserRole(Dictionary<string, string> dicConfig)
        {
            this.dicConfig = dicConfig;
            // Built once per instance, and the forms build a new instance on every Data access, so
            // nothing held here carries over between calls.
            db = new dbHelper.DB(Setting("connstring"), Setting("DBIP"));
        }

        private string Setting(string key)
        {
            string value;
            // Returns null for a null dictionary or a missing key rather than throwing.
            return dicConfig != null && dicConfig.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>The valid users that may be picked (the data access's list).</summary>
        public DataTable GetUsers()
        {
            return new AutoScale.DAL.D_Common(Setting("connstring"), Setting("DBIP")).GetUserNotSa();
        }

        public string GetPasswordHash(string userName)
        {
            object hash = db.ExecuteScalar("select Password from t_SYS_User where UserName=@UserName", new SqlParameter("@UserName", userName));
            // Null when no row has this name or the column is NULL; callers pass this straight to
            // the UserRights checks.
            return hash == null || hash == System.DBNull.Value ? null : hash.ToString();
        }

        public void SetPassword(string userName, string password)
        {
            // Stores the result of UserRights.Hash, not the text. The selected row count is not
            // read, so an unknown name changes nothing and raises nothing.
            db.ExecuteScalar("update t_SYS_User set Password=@Password where UserName=@UserName; select @@ROWCOUNT",
                new SqlParameter("@Password", UserRights.Hash(password)), new SqlParameter("@UserName", userName));
        }

        public void SaveUser(string userName, bool isValid, string password)
        {
            // An existing user only gets IsValid updated, and the password hash is written only
            // when the row is inserted, which is why frm_User follows with SetPassword. IsValid is
            // sent as the string "1" or "0".
            db.ExecuteScalar("if exists(select 1 from t_SYS_User where UserName=@UserName) update t_SYS_User set IsValid=@IsValid where UserName=@UserName "
                + "else insert into t_SYS_User (UserName, Password, IsValid) values (@UserName, @Password, @IsValid); select 1",
                new SqlParameter("@UserName", userName), new SqlParameter("@IsValid", isValid ? "1" : "0"), new SqlParameter("@Password", UserRights.Hash(password)));
        }

        public void DeleteUser(string userName)
        {
            // Mapping rows go first so none are left naming the user; the two deletes are not
            // wrapped in a transaction.
            db.ExecuteScalar("delete from t_SYS_UserGroupMapping where UserName=@UserName; delete from t_SYS_User where UserName=@UserName; select 1", new SqlParameter("@UserName", userName));
        }

        public void SetFinger(string userName, byte[] template)
        {
            // Size -1 makes the parameter varbinary(max); a null template writes NULL, which is
            // how a fingerprint is cleared.
            db.ExecuteScalar("update t_SYS_User set FingerTemplate=@Template where UserName=@UserName; select 1",
                new SqlParameter("@Template", SqlDbType.VarBinary, -1) { Value = (object)template ?? System.DBNull.Value }, new SqlParameter("@UserName", userName));
        }

        public DataTable GetGroups()
        {
            return db.ExecuteDataTable("select GroupNo, GroupName from t_SYS_UserGroup order by GroupNo");
        }

        public void SaveGroup(string groupNo, string groupName)
        {
            // Upsert on GroupNo: an existing group only has its name replaced; a null name is
            // stored as NULL.
            db.ExecuteScalar("if exists(select 1 from t_SYS_UserGroup where GroupNo=@GroupNo) update t_SYS_UserGroup set GroupName=@GroupName where GroupNo=@GroupNo "
                + "else insert into t_SYS_UserGroup (GroupNo, GroupName) values (@GroupNo, @GroupName); select 1",
                new SqlParameter("@GroupNo", groupNo), new SqlParameter("@GroupName", (object)groupName ?? System.DBNull.Value));
        }

        public void DeleteGroup(string groupNo)
        {
            // The group's rights and memberships are removed before the group row itself.
            db.ExecuteScalar("delete from t_SYS_GroupAuth where GroupNo=@GroupNo; delete from t_SYS_UserGroupMapping where GroupNo=@GroupNo; delete from t_SYS_UserGroup where GroupNo=@GroupNo; select 1",
                new SqlParameter("@GroupNo", groupNo));
        }

        public List<string> GetUserGroups(string userName)
        {
            // Returns an empty list for a user in no group.
            return db.ExecuteDataTable("select GroupNo from t_SYS_UserGroupMapping where UserName=@UserName", new SqlParameter("@UserName", userName))
                .AsEnumerable().Select(r => r.Field<string>("GroupNo")).ToList();
        }

        /// <summary>Puts the user in exactly these groups.</summary>
        public void SetUserGroups(string userName, IEnumerable<string> groups)
        {
            // xact_abort makes any failing insert roll back the whole transaction, including the
            // delete, so the user keeps the old groups or gets exactly the new set. An empty
            // sequence leaves only the delete, which takes the user out of every group.
            List<string> statements = new List<string> { "set xact_abort on; begin tran; delete from t_SYS_UserGroupMapping where UserName=@UserName" };
            List<SqlParameter> parameters = new List<SqlParameter> { new SqlParameter("@UserName", userName) };
            int i = 0;
            foreach (string group in groups)
            {
                statements.Add(string.Format("insert into t_SYS_UserGroupMapping (UserName, GroupNo) values (@UserName, @G{0})", i));
                // The format above reads i before this post-increment, so the statement and its
                // parameter share a number: for groups A and B the batch inserts @G0=A and @G1=B.
                // Duplicates are not filtered.
                parameters.Add(new SqlParameter("@G" + i++, group));
            }
            db.ExecuteScalar(string.Join("; ", statements) + "; commit; select 1", parameters.ToArray());
        }

        /// <summary>The group's rights as (MenuNo, RoleNo); RoleNo is empty for a menu entry.</summary>
        public List<KeyValuePair<string, string>> GetGroupRights(string groupNo)
        {
            return Rights(db.ExecuteDataTable("select MenuNo, RoleNo from t_SYS_GroupAuth where GroupNo=@GroupNo", new SqlParameter("@GroupNo", groupNo)));
        }

        /// <summary>The rights of every group the user is in.</summary>
        public List<KeyValuePair<string, string>> GetUserRights(string userName)
        {
            // Union over all the user's groups; distinct drops a right that more than one group
            // grants.
            return Rights(db.ExecuteDataTable("select distinct a.MenuNo, a.RoleNo from t_SYS_GroupAuth a join t_SYS_UserGroupMapping m on m.GroupNo=a.GroupNo where m.UserName=@UserName",
                new SqlParameter("@UserName", userName)));
        }

        private static List<KeyValuePair<string, string>> Rights(DataTable rows)
        {
            // A NULL RoleNo becomes empty, so these pairs compare equal to the tree tags in
            // frm_GroupAuthUser, which follow the same rule.
            return rows.AsEnumerable().Select(r => new KeyValuePair<string, string>(r.Field<string>("MenuNo"), r.Field<string>("RoleNo") ?? string.Empty)).ToList();
        }

        /// <summary>Gives the group exactly these rights.</summary>
        public void SetGroupRights(string groupNo, IEnumerable<KeyValuePair<string, string>> rights)
        {
            // This is the same all-or-nothing replace as SetUserGroups; an empty sequence leaves
            // the group with no rights.
            List<string> statements = new List<string> { "set xact_abort on; begin tran; delete from t_SYS_GroupAuth where GroupNo=@GroupNo" };
            List<SqlParameter> parameters = new List<SqlParameter> { new SqlParameter("@GroupNo", groupNo) };
            int i = 0;
            foreach (KeyValuePair<string, string> right in rights)
            {
                statements.Add(string.Format("insert into t_SYS_GroupAuth (GroupNo, MenuNo, RoleNo) values (@GroupNo, @M{0}, @R{0})", i));
                parameters.Add(new SqlParameter("@M" + i, right.Key));
                // Only this last parameter increments i, so @M{n} and @R{n} share index n. A null
                // RoleNo is saved as empty, matching Rights when it is read back.
                parameters.Add(new SqlParameter("@R" + i++, right.Value ?? string.Empty));
            }
            db.ExecuteScalar(string.Join("; ", statements) + "; commit; select 1", parameters.ToArray());
        }
    }
}
