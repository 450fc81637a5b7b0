--Version: !v1.0.0
-- IVA guardado por el cálculo maestro de un mes, por tasa.
SELECT TIPO_IVA, TASA, SUM(BASE) BASE, SUM(IVA) IVA FROM IVA_CALCULO_CFDI WHERE ANIO = @ANIO AND MES = @MES GROUP BY TIPO_IVA, TASA
