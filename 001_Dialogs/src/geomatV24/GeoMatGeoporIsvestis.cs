namespace ZKada
{
}
