/*
 * Tests engine start-up and profile lookup on the singleton ImportEngine.Instance, using the
 * Engine collection fixture to check the Init captured with the importers folder moved away.
 * Region "US" resolves to the Project VIC profile, where category 1 counts as a hit. An unknown
 * region or category number gives IEL_INVALID_PROFILE.
 */
using Xunit;
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.API.Import.Interfaces;
using ZALBEDEX.API.Classes;

namespace ZALBEDEX.Tests
{
    [Collection("Engine")]
    public class EngineTests
    {
        private readonly EngineFixture _fixture;
        private readonly IImportEngine _engine = ImportEngine.Instance;

        public EngineTests(EngineFixture fixture) => _fixture = fixture;

        [Fact]
        public void InitStartsTheEngineAndFailsWithoutTheImportersFolder()
        {
            // The fixture has already called Init twice, so this checks that a repeated Init on
            // the singleton still returns IEL_OK.
            Assert.Equal(IEL_RETURN.IEL_OK, _engine.Init(_fixture.ApplicationLog, _fixture.Core));

            Assert.Equal(IEL_RETURN.IEL_CALLSTACK_ERROR, _fixture.InitWithoutImportersFolder);
            Assert.Contains("importers folder is missing", _fixture.MessageWithoutImportersFolder);
        }

        [Fact]
        public void ProfilesAreListedLookedUpAndChosen()
        {
            Assert.Equal(IEL_RETURN.IEL_OK, _engine.GetSupportedProfiles(IMPORT_TYPE.PROJECT_VIC, out var profiles));
            // Assert.Single fails unless exactly one profile is listed, and it returns that
            // profile.
            Assert.Equal("Project VIC", Assert.Single(profiles).Name);

            Assert.Equal(IEL_RETURN.IEL_OK, _engine.GetProfile(IMPORT_TYPE.PROJECT_VIC, "US", out IImportProfile profile));
            Assert.Equal(("ProjectVIC", "US"), (profile.Id, profile.Region));

            Assert.Equal(IEL_RETURN.IEL_OK, _engine.GetProfileItem(IMPORT_TYPE.PROJECT_VIC, "US", 1, out IImportProfileItem item));
            Assert.Equal(("Child abuse material", true), (item.Name, item.CountAsHit));

            // Chooses the profile by the Id read back above, "ProjectVIC".
            Assert.Equal(IEL_RETURN.IEL_OK, _engine.SetCurrentProfile(IMPORT_TYPE.PROJECT_VIC, profile.Id));
        }

        [Fact]
        public void UnknownRegionOrCategoryIsAnInvalidProfile()
        {
            Assert.Equal(IEL_RETURN.IEL_INVALID_PROFILE, _engine.GetProfile(IMPORT_TYPE.PROJECT_VIC, "XX", out _));
            Assert.Equal(IEL_RETURN.IEL_INVALID_PROFILE, _engine.GetProfileItem(IMPORT_TYPE.PROJECT_VIC, "US", 9, out _));
        }
    }
}
