/*
 * Exercises two standalone pieces after booting the host: a phone-number input validator fed one
 * character at a time, and an ability cooldown whose HUD icon fills as time passes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FirstTests
{
    [Fact]
    public void PhoneNumberValidatorFormatsDigitsAndRejectsLetters()
    {
        Play.Boot();
        TMP_PhoneNumberValidator validator = new TMP_PhoneNumberValidator();
        string text = "";
        int pos = 0;
        // Each accepted digit is echoed back while the validator rewrites the text, so ten digits
        // end as "(123) 456-7890".
        foreach (char c in "1234567890")
        {
            Assert.Equal(c, validator.Validate(ref text, ref pos, c));
        }
        Assert.Equal("(123) 456-7890", text);
        // A letter is refused with the null character and leaves the formatted text untouched.
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, 'a'));
        Assert.Equal("(123) 456-7890", text);
    }

    [Fact]
    public void AbilityIsNotReadyUntilItsCooldownRunsDownAndItsIconFills()
    {
        Play.Boot();
        GameObject manager = new GameObject("CooldownManager");
        manager.AddComponent<CooldownManager>();
        Image icon = new GameObject("Icon").AddComponent<Image>();
        Ability ability = Object.Instantiate((Ability)Resources.Load("Abilities/Galvarino/Spectral"));
        ability.abilityIcon = icon;
        ability.playerRef = new GameObject("Holder");
        ability.maxDuration = 10f;

        // The icon starts empty, is roughly half full halfway through maxCooldown, and is full
        // once the cooldown has run; the last wait adds 0.1 s of margin.
        ability.StartCooldown();
        Assert.False(ability.IsReady());
        Assert.Equal(0f, icon.fillAmount);
        Play.Wait(ability.maxCooldown / 2);
        Assert.False(ability.IsReady());
        Assert.InRange(icon.fillAmount, 0.4f, 0.6f);
        Play.Wait(ability.maxCooldown / 2 + 0.1f);
        Assert.True(ability.IsReady());
        Assert.Equal(1f, icon.fillAmount);
        Play.NoErrors();
    }
}
