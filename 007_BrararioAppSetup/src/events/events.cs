// The view models import this namespace; nothing in it is used.
namespace Brarario.AppSetup.events
{
}
