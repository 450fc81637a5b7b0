-- Código QR guardado de un comprobante (tabla dbQRCode).
CREATE PROCEDURE [dbo].[RPT_USP_GetQRCode] @UUID NVARCHAR(40)
AS
BEGIN
    SELECT TOP 1 UUID, QRCODE FROM dbQRCode WHERE UUID = @UUID AND NUM_DOC > 0
END
