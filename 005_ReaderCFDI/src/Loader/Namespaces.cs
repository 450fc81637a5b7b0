// Namespaces that the LoaderDataSet pieces open with using directives but take nothing from.
namespace CFDIReader.Model.Dto { }
namespace ContaDBF.Entities { }
namespace ReaderCFDI.Entities.LoaderEntities { }
namespace ReaderCFDI.Loader.Settings { }
namespace ReaderCFDI.Loader.Entities.Ninja { }
namespace ReaderCFDI.Loaderv1 { }
namespace CFDlibSerializer.Entities.v3 { }
namespace CFDlibSerializer.Entities.ComercioExterior11 { }
namespace CFDlibSerializer.Entities.CPLeyendasFiscales10 { }
namespace CFDlibSerializer.Entities.ValeDeDespensa10 { }
namespace CFDlibSerializer.Helpers { }
namespace CFDlibSerializer.Manager { }
namespace CFDlibSerializer.Support { }
