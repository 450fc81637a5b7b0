namespace ReaderCFDI.Import
{
	public class TypesEnums
	{
		/// <summary>
		/// Orígenes de Datos
		/// </summary>
		public class OrigenDatos
		{
			/// <summary>
			/// The constant names differ from their text; each value is the label for customers,
			/// suppliers or payroll receipts.
			/// </summary>
			public const string Facturak = "Clientes";
			public const string ValidaNET = "Proveedores";
			public const string ReciboNET = "Recibos de Nómina";
		}

		/// <summary>
		/// Tipo de Importación
		/// </summary>
		public enum TypeImport
		{
			WebService,
			Scrapping
		}
	}
}
