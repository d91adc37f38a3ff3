namespace Teldazo.Controls
{
}
