/*
 * Boolean escape flag scoped through Switcher: constructing an EscapeBitSwitcher pushes a holder
 * onto the current thread's stack, and disposing it pops the holder. The internal parameterless
 * holder defaults to true.
 */
namespace LightLDAP.Common
{
    public class EscapeBitHolder
    {
        internal EscapeBitHolder()
        {
            EscapeBit = true;
        }

        public EscapeBitHolder(bool escapeBit)
        {
            EscapeBit = escapeBit;
        }

        public bool EscapeBit { get; set; }
    }

    internal class EscapeBitSwitcher : Switcher<EscapeBitHolder, EscapeBitHolder>
    {
        internal EscapeBitSwitcher(EscapeBitHolder objectToSwitchTo)
            : base(objectToSwitchTo)
        {
        }

        /// <summary>
        /// Wraps the bool in a new holder, so each switch pushes its own instance.
        /// </summary>
        internal EscapeBitSwitcher(bool value)
            : this(new EscapeBitHolder(value))
        {
        }
    }
}
