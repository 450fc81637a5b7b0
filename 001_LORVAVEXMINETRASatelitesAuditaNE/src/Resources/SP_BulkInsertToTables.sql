-- Copia todas las filas de una tabla temporal a una tabla destino con las mismas columnas.
CREATE PROCEDURE [dbo].[SP_BulkInsertToTables] @ORIGEN NVARCHAR(256), @DESTINO NVARCHAR(256)
AS
BEGIN
    DECLARE @COLUMNAS NVARCHAR(MAX) = STUFF((SELECT ', ' + QUOTENAME(name) FROM sys.columns WHERE object_id = OBJECT_ID(@DESTINO) AND is_identity = 0 FOR XML PATH('')), 1, 2, '');
    DECLARE @SQL NVARCHAR(MAX) = N'INSERT INTO ' + QUOTENAME(@DESTINO) + N' (' + @COLUMNAS + N') SELECT ' + @COLUMNAS + N' FROM ' + @ORIGEN;
    EXEC SP_EXECUTESQL @SQL;
END
