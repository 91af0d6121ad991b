/*
 * Checks the Settings facade against the test assembly's configuration file: every section of the
 * group is read with its expected values, missing sections give empty collections, and named Unity
 * sections are loaded into a container only when they exist. The expected strings and numbers
 * mirror that configuration file, so changing the file means changing these asserts. The
 * missing-sections case runs its probe through IsolatedDomain, so it sees a configuration apart
 * from the one the other tests read.
 */
using System;
using System.Linq;
using Autodesk.Dorvanex;
using Autodesk.Dorvanex.Caching;
using Autodesk.Dorvanex.Configuration;

namespace Autodesk.Tests.Dorvanex
{
    public class ConfigurationTests
    {
        [Fact]
        public void SettingsReadEachSectionOfTheDorvanexGroup()
        {
            Assert.Equal("us-east-1", Settings.GeneralSettings.Region.Name);
            Assert.Equal("50", Settings.GeneralSettings.Constants.GetConstant("pageSize").Value);
            // A constant that is not configured gives null rather than throwing.
            Assert.Null(Settings.GeneralSettings.Constants.GetConstant("missing"));

            CredentialsElement credentials = Settings.CredentialsSettings.Credentials.GetCredentials("storage");
            Assert.Equal(new[] { "key-id", "key-secret", "aws" }, new[] { credentials.Key, credentials.Secret, credentials.Type });

            CircuitBreakerElement breaker = Settings.CircuitBreakersSection.CircuitBreakers.GetCircuitBreaker("orders");
            // The breaker's time values come back as TimeSpans, and the threshold as a fraction.
            Assert.Equal(0.5, breaker.FailureThreshold);
            Assert.Equal(TimeSpan.FromSeconds(30), breaker.SamplingWindow);
            Assert.Equal(10, breaker.MinimumThroughput);
            Assert.Equal(TimeSpan.FromMinutes(1), breaker.DurationOfBreak);
            Assert.Equal(4, breaker.MaxConcurrentExecutions);
            Assert.Equal(8, breaker.MaxQueuedExecutions);

            Assert.Equal("http://localhost/orders", Settings.EndpointSettings.Endpoints.GetEndpoint("orders").Value);
            Assert.Equal("analytics-from-settings.log", Settings.PathSettings.Paths.GetPath("analytics.LogFile").Value);
            Assert.NotNull(Settings.Unity);

            // The per-section properties must return the same instances that the section group
            // exposes, not fresh copies.
            Assert.Same(Settings.GeneralSettings, Settings.SectionGroup.GeneralSection);
            Assert.Same(Settings.CredentialsSettings, Settings.SectionGroup.CredentialsSecton);
            Assert.Same(Settings.PathSettings, Settings.SectionGroup.PathSection);
            Assert.Same(Settings.Unity, Settings.SectionGroup.UnitySection);
            // Unknown section and group names give null.
            Assert.Null(Settings.GetSection("missing"));
            Assert.Null(Settings.GetSectionGroup("missing"));
        }

        [Fact]
        public void MissingSectionsGiveEmptySectionsAndUnityGivesNull()
        {
            // The expected text is what Describe joins with spaces: five collection counts of 0,
            // then True for Settings.Unity == null and True for Settings.SectionGroup == null.
            Assert.Equal("0 0 0 0 0 True True", IsolatedDomain.Run<SettingsProbe>());
        }

        [Fact]
        public void ConfigureUnityLoadsANamedSectionOnlyWhenItExists()
        {
            using (var context = new UnityExecutionContext())
            {
                // The count is taken first, so a missing section can be shown to add no
                // registrations.
                int registrations = context.Container.Registrations.Count();

                Assert.False(context.ConfigureUnity("missing"));
                Assert.Equal(registrations, context.Container.Registrations.Count());
                // A whitespace-only name is refused with ArgumentException, whereas an absent
                // section only makes ConfigureUnity return false.
                Assert.Throws<ArgumentException>(() => context.ConfigureUnity(" "));

                Assert.True(context.ConfigureUnity("unity-extra"));
                // The "unity-extra" section must register DeepInMemoryCache as IDeepObjectCache
                // under the name "extra".
                Assert.IsType<DeepInMemoryCache>(context.Container.Resolve<IDeepObjectCache>("extra"));
            }
        }

        /// <summary>
        /// Derives from MarshalByRefObject so that Describe can be called from across an AppDomain
        /// boundary, returning a plain string.
        /// </summary>
        public class SettingsProbe : MarshalByRefObject, IsolatedDomain.IProbe
        {
            public string Describe()
            {
                return string.Join(" ", new object[]
                {
                    Settings.GeneralSettings.Constants.Count,
                    Settings.CredentialsSettings.Credentials.Count,
                    Settings.CircuitBreakersSection.CircuitBreakers.Count,
                    Settings.EndpointSettings.Endpoints.Count,
                    Settings.PathSettings.Paths.Count,
                    Settings.Unity == null,
                    Settings.SectionGroup == null,
                });
            }
        }
    }
}
