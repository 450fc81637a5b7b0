-- Número con separador de miles y los decimales indicados, p. ej. 1234.5 con 2 da '1,234.50'.
CREATE FUNCTION dbo.fn_FormatNumber(@Valor DECIMAL(38, 6), @Decimales INT)
RETURNS NVARCHAR(60)
AS
BEGIN
    RETURN FORMAT(@Valor, 'N' + CAST(@Decimales AS NVARCHAR(2)), 'en-US');
END
