-- Días hábiles (lunes a viernes) entre dos fechas, ambas incluidas.
CREATE FUNCTION dbo.fn_CountDaysSAT(@FechaInicial DATE, @FechaFinal DATE)
RETURNS INT
AS
BEGIN
    DECLARE @Dias INT = 0;
    WHILE @FechaInicial <= @FechaFinal
    BEGIN
        IF (DATEPART(WEEKDAY, @FechaInicial) + @@DATEFIRST - 2) % 7 < 5 SET @Dias = @Dias + 1;
        SET @FechaInicial = DATEADD(DAY, 1, @FechaInicial);
    END
    RETURN @Dias;
END
