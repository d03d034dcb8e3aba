/*
 * User gender values with None as zero, the default for unset fields.
 */
namespace Analytics
{
    public enum UserGender
    {
        None = 0,
        Male = 1,
        Female = 2
    }
}
