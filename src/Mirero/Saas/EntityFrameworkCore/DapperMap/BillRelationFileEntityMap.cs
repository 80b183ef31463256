/*
 * Maps entity types to database tables for DapperExtensions, with one ClassMapper subclass per
 * entity. Each constructor first names the table. The mappers for the MGF_DbTable group of
 * entities then mark some properties as ignored, so those are left out of the generated SQL.
 * Finally AutoMap maps every remaining public property by convention.
 */
using DapperExtensions.Mapper;
using Mirero.BillFiles;
using Mirero.SaasCore.BillInformations;
using Mirero.SaasCore.ProcessConfs;
using Mirero.SaasCore.Share.MgfDbTables;
using Mirero.SaasCore.SameIdentitys;
using Mirero.Saas.ClientUserActivity;
using Mirero.Framework.BillsForest;
using Mirero.Framework.BillFiles;

namespace Mirero.Saas.EntityFrameworkCore.DapperMap
{
    /// <summary>
    /// The table name set in the constructor replaces the default, which DapperExtensions takes
    /// from the entity's class name.
    /// </summary>
    public class BillRelationFileEntityMap : ClassMapper<BillRelationFileEntity>
    {
        public BillRelationFileEntityMap()
        {
            Table("GV_BillRelatinFile");
            // AutoMap only adds properties not already configured, which is why the Ignore calls
            // in the mappers below come before it.
            AutoMap();
        }
    }

    public class FileLinkTargetEntityMap : ClassMapper<FileLinkTargetEntity>
    {
        public FileLinkTargetEntityMap()
        {
            Table("GV_FileLinkTarget");
            AutoMap();
        }
    }

    public class FlowLinkForestEntityMap : ClassMapper<FlowLinkForestEntity>
    {
        public FlowLinkForestEntityMap()
        {
            Table("GV_FlowLinkForest");
            AutoMap();
        }
    }

    public class MgfBillTableInfoEntityMap : ClassMapper<MgfBillTableInfoEntity>
    {
        public MgfBillTableInfoEntityMap()
        {
            Table("MGF_BillTableInfo");
            AutoMap();
        }
    }

    public class MgfConfigureEntityMap : ClassMapper<MgfConfigureEntity>
    {
        public MgfConfigureEntityMap()
        {
            Table("MGF_MgConfigure");
            AutoMap();
        }
    }

    public class MgfDbTableEntityMap : ClassMapper<MgfDbTableEntity>
    {
        public MgfDbTableEntityMap()
        {
            Table("MGF_DbTable");

            // These three properties are excluded from generated INSERT, UPDATE and SELECT
            // statements; without the Ignore calls AutoMap would try to read and write them as
            // columns of MGF_DbTable.
            this.Map(x => x.TableColumns).Ignore();
            this.Map(x => x.TableFKeys).Ignore();
            this.Map(x => x.TableFKeyRelations).Ignore();

            AutoMap();
        }
    }

    public class MgfDbTableColumnEntityMap : ClassMapper<MgfDbTableColumnEntity>
    {
        public MgfDbTableColumnEntityMap()
        {
            Table("MGF_DbTableColumn");

            // DbTable is left unmapped here, as in the foreign-key mappers below, so only this
            // entity's own scalar values are persisted.
            this.Map(x => x.DbTable).Ignore();

            AutoMap();
        }
    }

    public class MgfDbTableFKeyEntityMap : ClassMapper<MgfDbTableFKeyEntity>
    {
        public MgfDbTableFKeyEntityMap()
        {
            Table("MGF_DbTableFKey");

            // Four properties are ignored here; any similar property later added to the entity
            // needs its own Ignore line, or AutoMap will map it as a column.
            this.Map(x => x.DbTable).Ignore();
            this.Map(x => x.FColumn).Ignore();
            this.Map(x => x.FKeyColumn).Ignore();
            this.Map(x => x.TableFKeyRelations).Ignore();

            AutoMap();
        }
    }

    public class MgfDbTableFKeyRelationEntityMap : ClassMapper<MgfDbTableFKeyRelationEntity>
    {
        public MgfDbTableFKeyRelationEntityMap()
        {
            Table("MGF_DbTableFKeyRelation");

            this.Map(x => x.DbTable).Ignore();
            this.Map(x => x.FKey).Ignore();
            this.Map(x => x.RColumn).Ignore();

            AutoMap();
        }
    }

    public class MgfSameIdentityEntityMap : ClassMapper<MgfSameIdentityEntity>
    {
        public MgfSameIdentityEntityMap()
        {
            Table("MGF_SameIdentity");
            AutoMap();
        }
    }

    public class MgfSameIdentityAccountEntityMap : ClassMapper<MgfSameIdentityAccountEntity>
    {
        public MgfSameIdentityAccountEntityMap()
        {
            // The table name does not follow the entity name, so this explicit Table call is what
            // points the entity at MGF_SameIdentityTenantUser.
            Table("MGF_SameIdentityTenantUser");
            AutoMap();
        }
    }

    public class UserClientActivityRecordEntityMap : ClassMapper<UserClientActivityRecord>
    {
        public UserClientActivityRecordEntityMap()
        {
            Table("MGF_UserClientActivityRecord");
            AutoMap();
        }
    }
}
