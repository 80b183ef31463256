using Abp.Domain.Entities;
using Mirero.SaasCore.Share.MgfDbTables;

namespace Mirero.Framework.BillFiles
{
    /// <summary>
    /// A row of GV_FileLinkTarget.
    /// </summary>
    public class FileLinkTargetEntity : Entity<long>
    {
    }
}

namespace Mirero.SaasCore.BillInformations
{
    /// <summary>
    /// The name and title of a bill type, in MGF_BillTableInfo.
    /// </summary>
    public class MgfBillTableInfoEntity : Entity<int>
    {
        public string BillType { get; set; }

        public string BillName { get; set; }

        public string BillTitle { get; set; }
    }
}

namespace Mirero.SaasCore.Share.MgfDbTables
{
    /// <summary>
    /// A described database table; its columns, foreign keys and key relations are navigations.
    /// </summary>
    public class MgfDbTableEntity : Entity<int>
    {
        public ICollection<MgfDbTableColumnEntity> TableColumns { get; set; }

        public ICollection<MgfDbTableFKeyEntity> TableFKeys { get; set; }

        public ICollection<MgfDbTableFKeyRelationEntity> TableFKeyRelations { get; set; }
    }

    public class MgfDbTableColumnEntity : Entity<int>
    {
        public MgfDbTableEntity DbTable { get; set; }
    }

    public class MgfDbTableFKeyEntity : Entity<int>
    {
        public MgfDbTableEntity DbTable { get; set; }

        public MgfDbTableColumnEntity FColumn { get; set; }

        public MgfDbTableColumnEntity FKeyColumn { get; set; }

        public ICollection<MgfDbTableFKeyRelationEntity> TableFKeyRelations { get; set; }
    }

    public class MgfDbTableFKeyRelationEntity : Entity<int>
    {
        public MgfDbTableEntity DbTable { get; set; }

        public MgfDbTableFKeyEntity FKey { get; set; }

        public MgfDbTableColumnEntity RColumn { get; set; }
    }
}

namespace Mirero.SaasCore.SameIdentitys
{
    /// <summary>
    /// A row of MGF_SameIdentity.
    /// </summary>
    public class MgfSameIdentityEntity : Entity<int>
    {
    }

    /// <summary>
    /// A row of MGF_SameIdentityTenantUser.
    /// </summary>
    public class MgfSameIdentityAccountEntity : Entity<int>
    {
    }
}

namespace Mirero.Saas.ClientUserActivity
{
    /// <summary>
    /// A row of MGF_UserClientActivityRecord.
    /// </summary>
    public class UserClientActivityRecord : Entity<long>
    {
    }
}
