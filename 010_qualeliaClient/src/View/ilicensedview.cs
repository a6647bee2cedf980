/*
 * A view states its required license number and holds a Licensed flag.
 */
namespace qualelia.Client.View
{
    public interface ILicensedView
    {
        int RequiredLicense { get; }
        bool Licensed { get; set; }
    }
}
