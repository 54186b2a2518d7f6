/*
 * Gives the forms direct SQL access, through one dbHelper.DB, to the parts master and to the bins'
 * material and parameters. Reads return DataTables for grids. Writes go through ExecuteScalar with
 * a trailing "select 1", so every statement yields a scalar result. Bin parameters use one shared
 * query for both loading and saving a grid.
 */
using System.Data;
using System.Data.SqlClient;

namespace FormSystem.Forms
{
    /// <summary>The master data the data access (003) has no call for: parts, and a bin's material and parameters.</summary>
    public class D_MasterData
    {
        private readonly dbHelper.DB db;

        public D_MasterData(string connStr, string dbIp)
        {
            db = new dbHelper.DB(connStr, dbIp);
        }

        public DataTable GetParts()
        {
            return db.ExecuteDataTable("select PartNo, PartName, PartClass, Units, UnitBagWeight, UnitBarcodeWeight, BarcodeFormat, UsefulLife, SafeStock, Notes, ValidFlag from t_BAS_Parts order by PartNo");
        }

        public bool PartExists(string partNo)
        {
            // Any count above zero means the code is taken.
            return (int)db.ExecuteScalar("select count(*) from t_BAS_Parts where PartNo=@PartNo", new SqlParameter("@PartNo", partNo)) > 0;
        }

        /// <summary>A part is in use while a bin holds it or a formula line weighs it.</summary>
        public bool PartInUse(string partNo)
        {
            // Sums the bins holding the material and the valid formula lines using it; for
            // example, 0 bins and 2 lines give 2, so the part is in use. Formula lines whose
            // ValidFlag is not 1 are not counted.
            return (int)db.ExecuteScalar("select (select count(*) from t_BAS_Buckets where MaterialNo=@PartNo) + (select count(*) from t_MFG_FormulaEntry where MaterialNo=@PartNo and ValidFlag=1)",
                new SqlParameter("@PartNo", partNo)) > 0;
        }

        public void SavePart(string partNo, string partName, string units, decimal unitBagWeight, int usefulLife, string notes, string user, bool isNew)
        {
            // isNew picks insert or update; an update for a code not in the table changes no row
            // and raises nothing. New parts always get ValidFlag 1 and the user as Creator, and
            // updates record the user as Editor.
            string sql = isNew
                ? "insert into t_BAS_Parts (PartNo, PartName, Units, UnitBagWeight, UsefulLife, Notes, ValidFlag, Creator, CreateTime) values (@PartNo, @PartName, @Units, @UnitBagWeight, @UsefulLife, @Notes, 1, @User, getdate()); select 1"
                : "update t_BAS_Parts set PartName=@PartName, Units=@Units, UnitBagWeight=@UnitBagWeight, UsefulLife=@UsefulLife, Notes=@Notes, Editor=@User, EditTime=getdate() where PartNo=@PartNo; select 1";
            // Null notes or user are stored as empty strings, not NULL.
            db.ExecuteScalar(sql, new SqlParameter("@PartNo", partNo), new SqlParameter("@PartName", partName), new SqlParameter("@Units", units),
                new SqlParameter("@UnitBagWeight", unitBagWeight), new SqlParameter("@UsefulLife", usefulLife), new SqlParameter("@Notes", notes ?? string.Empty), new SqlParameter("@User", user ?? string.Empty));
        }

        public void DeletePart(string partNo)
        {
            // This call makes no in-use check of its own.
            db.ExecuteScalar("delete from t_BAS_Parts where PartNo=@PartNo; select 1", new SqlParameter("@PartNo", partNo));
        }

        /// <summary>The bins with the material each holds.</summary>
        public DataTable GetBucketMaterials()
        {
            // The left join keeps bins with no material or with an unknown part code; ISNULL turns
            // their missing code and name into empty strings.
            return db.ExecuteDataTable("select b.id, b.AreaNo, b.BucketGroup, b.BucketNo, b.PlcBucketNo, ISNULL(b.MaterialNo,'') MaterialNo, ISNULL(p.PartName,'') PartName "
                + "from t_BAS_Buckets b left join t_BAS_Parts p on p.PartNo=b.MaterialNo order by b.AreaNo, b.BucketNo");
        }

        /// <summary>Puts a material in a bin ("" empties it).</summary>
        public void SetBucketMaterial(int bucketId, string materialNo)
        {
            // Null and empty both store NULL, and MaterialEditTime is stamped on every call.
            db.ExecuteScalar("update t_BAS_Buckets set MaterialNo=@MaterialNo, MaterialEditTime=getdate() where id=@id; select 1",
                new SqlParameter("@MaterialNo", string.IsNullOrEmpty(materialNo) ? (object)System.DBNull.Value : materialNo), new SqlParameter("@id", bucketId));
        }

        /// <summary>The bins' parameters, for editing in a grid and saving with SaveBucketParams.</summary>
        public DataTable GetBucketParams()
        {
            return db.ExecuteDataTable(BucketParamsSql);
        }

        public void SaveBucketParams(DataTable table, System.Windows.Forms.DataGridView grid)
        {
            db.SaveDgvChg(BucketParamsSql, table, grid);
        }

        /// <summary>
        /// One query serves both GetBucketParams and SaveBucketParams, so the table being saved has
        /// the same columns it was read with.
        /// </summary>
        private const string BucketParamsSql = "select id, AreaNo, BucketNo, BucketGroup, PlcBucketNo, SharedPipeline, BucketChannel from t_BAS_Buckets order by AreaNo, BucketNo";
    }
}
