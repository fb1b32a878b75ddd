namespace weldavia.SL.Controls
{
}
