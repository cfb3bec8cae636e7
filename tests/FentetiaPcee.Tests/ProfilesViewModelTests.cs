using System;
using System.Linq;
using Fentetia.Pcee.Common;
using Xunit;

namespace Fentetia.Pcee.Tests
{
    public class ProfilesViewModelTests
    {
        [Fact]
        public void ChangeProfileMakesTheChosenProfileTheOneActiveProfile()
        {
            var profiles = new ProfilesViewModel();

            profiles.ChangeProfile.Execute(2);

            Assert.True(profiles.Game.IsActive);
            Assert.Equal(2, profiles.ActiveProfileId);
            Assert.Equal("Game", profiles.ActiveProfileName);

            // Activating another profile clears the previous one, so only one is active at a time.
            profiles.ChangeProfile.Execute(4);

            Assert.False(profiles.Game.IsActive);
            Assert.True(profiles.Custom1.IsActive);
            Assert.Equal(4, profiles.ActiveProfileId);
            Assert.Equal("Custom 1", profiles.ActiveProfileName);

            var added = new ProfileInfo(6) { Name = "Mine" };
            profiles.Add(added);
            // Profiles added later can be activated by id like the built-in ones.
            profiles.ChangeProfile.Execute(6);

            Assert.True(added.IsActive);
            Assert.Equal("Mine", profiles.ActiveProfileName);

            profiles.ChangeProfile.Execute(0);

            Assert.False(added.IsActive);
        }

        [Fact]
        public void CustomProfilesStaySortedByIdAndRefuseDuplicatesAndUnknownIds()
        {
            var profiles = new ProfilesViewModel();
            profiles.Add(new ProfileInfo(5) { Name = "B" });
            // Profiles are added out of id order, but the list stays sorted by id.
            profiles.Add(new ProfileInfo(4) { Name = "A" });

            Assert.Equal(new[] { 4, 5 }, profiles.CustomProfiles.Select(p => p.Id));
            // A duplicate id throws and leaves the list unchanged, as the next assertion checks.
            Assert.Throws<ArgumentException>(() => profiles.Add(new ProfileInfo(4) { Name = "C" }));
            Assert.Equal(new[] { "A", "B" }, profiles.CustomProfiles.Select(p => p.Name));
            // Removing an absent id throws InvalidOperationException, not ArgumentException.
            Assert.Throws<InvalidOperationException>(() => profiles.Remove(6));

            // The first custom profile has a short name, while the built-in Game profile has none.
            Assert.Equal("P1", profiles.CustomProfiles[0].ShortName);
            Assert.Null(profiles.Game.ShortName);
        }
    }
}
