/*
 * Defines a keyboard input gesture that holds a key, a modifier combination and an activation
 * trigger. The constructor rejects undefined modifier flags and undefined trigger values. Matches
 * accepts only key events: it takes the real key out of SystemKey when Alt turns the event into
 * Key.System, treats a CurrentKey of None as a match for any key, and requires the modifiers held
 * right now to equal Modifiers exactly. CurrentActivationTrigger is stored and exposed, but
 * Matches does not read it. ToString writes the modifiers and key in a form such as "Control+F5".
 */
using System.Windows.Input;
using System.ComponentModel;
using System;

namespace FenraNo
{
  /// <summary>
  /// Die Einfügeeigenschaft <see cref="SiCKeyGesture.CurrentActivationTrigger"/> muss eine defininerten Wert aus <see cref="SiEActivationTrigger"/> haben.
  /// </summary>
  public enum SiEActivationTrigger
  {
    /// <summary>
    /// Reguläres der Befehl wird durch Schlüsselaktion (Key) ausgelöst.
    /// </summary>
    Normal,

    /// <summary>
    /// Verzögertes Ausführung: Key.Down löst OnKeyDown im Befehl aus, Key.Up löst Befehl aus.
    /// </summary>
    Deferred,

    /// <summary>
    /// Konsumiert Key.Down und Key.Up im Befehl.
    /// </summary>
    Consumed,
  }

  /// <summary>
  /// Die besondere Geste einer Tastatureingabe.
  /// </summary>
  public class SiCKeyGesture : InputGesture
  {
    private const string ArgumentExceptionMessage = "Die KeyGesture kann nicht erzeugt werden, weil der Key als Modifier gesetzt ist.";

    /// <summary>
    /// Ruft die Zusatztaste oder Null bzw. Kombination der Zusatztasten für diese Geste ab.
    /// </summary>
    /// <returns>Die Zusatztaste oder Null bzw. Kombination der Zusatztasten für diese Geste.</returns>
    public ModifierKeys Modifiers { get; private set; }

    /// <summary>
    /// Ruft die Key-Eigenschaft für diese Geste ab.
    /// </summary>
    public Key CurrentKey { get; private set; }

    /// <summary>
    /// Ruft die gewünschte Schlüsselaktion für diese Geste ab.
    /// </summary>
    public SiEActivationTrigger CurrentActivationTrigger { get; private set; }

    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="SiCKeyGesture"/>-Klasse.
    /// </summary>
    /// <param name="currentKey">Die zu verwendende Key-Eigenschaft.</param>
    /// <param name="modifiers">
    /// <para>Die zu verwendende Modifier.</para>
    /// <para>Standardwert ist Null.</para>
    /// </param>
    /// <param name="currentActivationTrigger">
    /// <para>Die gewünschte Schlüsselaktion für diese Geste.</para>
    /// <para>Standardwert ist <see cref="SiEActivationTrigger.Normal"/></para>
    /// </param>
    /// <exception cref="InvalidEnumArgumentException">Sofern der Wert des Parameters <paramref name="modifiers"/> kein gültiges <see cref="ModifierKeys"/> darstellt.</exception>
    /// <exception cref="InvalidEnumArgumentException">Sofern der Wert des Parameters <paramref name="currentActivationTrigger"/> kein gültiges <see cref="SiEActivationTrigger"/> darstellt.</exception>
    public SiCKeyGesture(Key currentKey, ModifierKeys modifiers = ModifierKeys.None, SiEActivationTrigger currentActivationTrigger = SiEActivationTrigger.Normal)
    {
      // Rejects values that carry bits outside the defined modifier flags; combinations such as
      // Control | Shift pass.
      if (!ModifierKeysConverter.IsDefinedModifierKeys(modifiers))
      {
        throw new InvalidEnumArgumentException("modifiers", (int)modifiers, typeof(ModifierKeys));
      }

      // Uses the range check below, so casted integers outside the enum, such as
      // (SiEActivationTrigger)7, throw.
      if (!IsDefinedActivationTrigger(currentActivationTrigger))
      {
        throw new InvalidEnumArgumentException("currentKeyAction", (int)currentActivationTrigger, typeof(SiEActivationTrigger));
      }

      // The key is stored without any check, so any Key value, including None, is accepted.
      this.CurrentKey = currentKey;
      this.CurrentActivationTrigger = currentActivationTrigger;
      this.Modifiers = modifiers;
    }

    /// <summary>
    /// Gibt einen Wert an, der angibt, ob <paramref name="activationTrigger"/>-Instanz dem <see cref="SiEActivationTrigger"/> entspricht.
    /// </summary>
    /// <param name="activationTrigger">Das zu überprüfende <see cref="SiEActivationTrigger"/>.</param>
    /// <returns><c>true</c> , wenn <paramref name="activationTrigger"/> entspricht <see cref="SiEActivationTrigger"/>; ansonsten <c>false</c>.</returns>
    public static bool IsDefinedActivationTrigger(SiEActivationTrigger activationTrigger)
    {
      // Relies on Normal through Consumed being the first and last members with consecutive
      // values; a member added after Consumed would need the upper bound here moved.
      return activationTrigger >= SiEActivationTrigger.Normal && activationTrigger <= SiEActivationTrigger.Consumed;
    }

    /// <summary>
    /// Ruft einen Wert ab, der angibt, ob <paramref name="inputEventArgs"/> passt zur aktuellen Eingabe-Keygesture.
    /// </summary>
    /// <param name="targetElement">Zielelement</param>
    /// <param name="inputEventArgs">Eingabeargement des Ereignisses, welches auf mögliche Passung überprüft werden soll.</param>
    /// <returns>
    /// <c>true</c> , wenn <paramref name="inputEventArgs"/> ist von der Art <see cref="KeyEventArgs"/> mit einem definierten Schlüssel (<see cref="SiCKeyExtensions.IsDefinedKey(Key)"/>) und sowohl mit <see cref="CurrentKey"/> als auch mit <see cref="Modifiers"/> übereinstimmt.
    /// Ansonsten <c>false</c>.
    /// </returns>
    public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
    {
      bool result = false;

      KeyEventArgs keyEventArgs = inputEventArgs as KeyEventArgs;
      // Mouse and other non-key input never matches, and key values outside None..OemClear are
      // rejected before any comparison.
      if ((keyEventArgs != null) && SiCKeyExtensions.IsDefinedKey(keyEventArgs.Key))
      {
        Key gestureKey = keyEventArgs.Key;

        // While Alt is held, WPF reports Key.System and puts the pressed key in SystemKey, so an
        // Alt+F4 press is compared as F4.
        if (gestureKey == Key.System)
        {
          gestureKey = keyEventArgs.SystemKey;
        }

        // A CurrentKey of None acts as a wildcard, so such a gesture matches any key once the
        // modifiers agree.
        bool checkKeyCondition = (this.CurrentKey == gestureKey) || (this.CurrentKey == Key.None);
        // Compares the modifiers held right now against Modifiers for exact equality, so a Control
        // gesture does not match Ctrl+Shift, and a gesture with no modifiers fails while any
        // modifier is held.
        bool checkModifierCondition = this.Modifiers == Keyboard.Modifiers;

        result = checkKeyCondition && checkModifierCondition;
      }

      return result;
    }

    /// <summary>
    /// Gibt die <see cref="System.String"/> Darstellung des aktuellen Objekts zurück.
    /// </summary>
    /// <returns><see cref="System.String"/>. Ein String der modifierten Key-Konvertierung.</returns>
    public override string ToString()
    {
      // The flags enum prints combinations with commas, so Control | Shift with F5 gives "Control,
      // Shift+F5"; with no modifiers, only the key name is written.
      return string.Format(
          "{0}{1}",
          this.Modifiers != ModifierKeys.None ? string.Format("{0}+", this.Modifiers) : string.Empty,
          this.CurrentKey
          );
    }
  }
}
