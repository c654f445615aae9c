/*
 * Checks that the Version model reads a quoted id as an integer and writes it back quoted, and
 * that FromJson throws when the id is not a number.
 */
using System;
using EltaNia.Models;
using Version = EltaNia.Models.Version;
using Xunit;

namespace EltaNia.Tests
{
    public class VersionModelTests
    {
        [Fact]
        public void RoundTripKeepsTheIdAString()
        {
            var json = Version.FromJson("{\"error\":false,\"result\":[{\"id\":\"12\",\"date\":\"2026-12-01T00:00:00+00:00\",\"version\":\"1.5\"}],\"description\":\"d\"}").ToJson();
            Assert.Contains("\"id\":\"12\"", json);
            Assert.Equal(12, Version.FromJson(json).Result[0].Id);
        }

        [Fact]
        public void AnIdThatIsNotANumberThrows()
        {
            Assert.ThrowsAny<Exception>(() => Version.FromJson("{\"result\":[{\"id\":\"twelve\"}]}"));
        }
    }
}
