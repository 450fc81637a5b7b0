--Version: !v1.0.0
-- IVA guardado por el cálculo maestro, por mes del año.
SELECT MES, TIPO_IVA, SUM(BASE) BASE, SUM(IVA) IVA FROM IVA_CALCULO_CFDI WHERE ANIO = @ANIO GROUP BY MES, TIPO_IVA ORDER BY MES
