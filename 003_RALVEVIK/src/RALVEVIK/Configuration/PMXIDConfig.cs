namespace RALVEVIK.Configuration
{
}
