// Namespaces that files of this project import but that hold no type those files use; they only
// need to exist for the using directives.
namespace RICBox.Core.Settings { }
namespace JaldeVia.Core.I2c { }
namespace JaldeVia.Core.I3C { }
namespace JaldeVia.Core.Spi { }
namespace JaldeVia.Core.Spmi { }
namespace JaldeVia.Core.Ssc { }
namespace JaldeVia.Core.Rsense { }
namespace JaldeVia.Core.Raa2pevk { }
namespace JaldeVia.Core.Protocol.Ssc { }
namespace JaldeVia.Core.Abstractions.Protocol { }
namespace JaldeVia.Core.Interfaces { }
namespace JaldeVia.Core.DeviceDriver { }
namespace JaldeVia.Core.Common { }
namespace JaldeVia.Core.CSharp { }
namespace JaldeVia.UI.Core.GeneralModels { }
