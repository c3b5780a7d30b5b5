namespace FenleTia
{
}
