/*
 * Both delegates pass the delta by ref, so a handler can rewrite the amount its caller sees.
 */
namespace Welradex.Model
{
    public delegate void ParameterChangingEventHandler(ref float delta);

    internal delegate void ParameterChangingActionDelegate(ref float deltaValue);
}
