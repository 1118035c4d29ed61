// A namespace that files of this project import but that holds no type those files use; it only
// needs to exist for the using directives.
namespace RICBox.Core.Settings { }
