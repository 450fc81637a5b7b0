// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_FixesBAL: the generic
// SQL functions the reports use, created or altered in the system database.
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_FixesBAL
    {
        private readonly CLS_FixesDAL dal = new CLS_FixesDAL();

        /// <summary>dbo.fn_StringSplit('a,b'): one row per comma-separated item.</summary>
        public int CreateSQLFunctionStringSplit() => dal.CreateOrAlterSQLFunction(
            "CREATE FUNCTION dbo.fn_StringSplit(@Text NVARCHAR(MAX)) RETURNS @Items TABLE (Item NVARCHAR(4000)) AS BEGIN " +
            "DECLARE @Pos INT = CHARINDEX(',', @Text); WHILE @Pos > 0 BEGIN INSERT INTO @Items VALUES (LTRIM(RTRIM(LEFT(@Text, @Pos - 1)))); " +
            "SET @Text = SUBSTRING(@Text, @Pos + 1, LEN(@Text)); SET @Pos = CHARINDEX(',', @Text); END " +
            "IF LEN(@Text) > 0 INSERT INTO @Items VALUES (LTRIM(RTRIM(@Text))); RETURN; END");

        /// <summary>dbo.fn_EOMonth(date): last day of the month.</summary>
        public int CreateSQLFunctionEOMonth() => dal.CreateOrAlterSQLFunction(
            "CREATE FUNCTION dbo.fn_EOMonth(@Date DATETIME) RETURNS DATE AS BEGIN RETURN DATEADD(DAY, -1, DATEADD(MONTH, DATEDIFF(MONTH, 0, @Date) + 1, 0)); END");

        /// <summary>dbo.fn_DateFromParts(year, month, day).</summary>
        public int CreateSQLFunctionDateFromParts() => dal.CreateOrAlterSQLFunction(
            "CREATE FUNCTION dbo.fn_DateFromParts(@Year INT, @Month INT, @Day INT) RETURNS DATE AS BEGIN " +
            "RETURN DATEADD(DAY, @Day - 1, DATEADD(MONTH, @Month - 1, DATEADD(YEAR, @Year - 1900, 0))); END");

        /// <summary>dbo.fn_LimitPrecision(value, '0.00'): value rounded to the decimals of the mask.</summary>
        public int CreateSQLFunctionLimitPrecision() => dal.CreateOrAlterSQLFunction(
            "CREATE FUNCTION dbo.fn_LimitPrecision(@Value DECIMAL(38, 10), @Mask NVARCHAR(50)) RETURNS DECIMAL(38, 10) AS BEGIN " +
            "RETURN ROUND(@Value, CASE WHEN CHARINDEX('.', @Mask) = 0 THEN 0 ELSE LEN(@Mask) - CHARINDEX('.', @Mask) END); END");

        /// <summary>dbo.fn_RoundSAT(value, decimals): half away from zero, as Visual Basic rounds.</summary>
        public int CreateSQLFunctionRoundSAT() => dal.CreateOrAlterSQLFunction(
            "CREATE FUNCTION dbo.fn_RoundSAT(@Value DECIMAL(38, 10), @Decimals INT) RETURNS DECIMAL(38, 10) AS BEGIN " +
            "RETURN SIGN(@Value) * ROUND(ABS(@Value), @Decimals); END");
    }
}
