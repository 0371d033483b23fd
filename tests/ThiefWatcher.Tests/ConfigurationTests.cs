using System;
using System.Configuration;
using System.IO;
using System.Linq;
using ThiefWatcher.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThiefWatcher.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// A loaded copy of the shipped configuration, so tests never write the real one.
        /// </summary>
        internal static System.Configuration.Configuration OpenCopy(out string file)
        {
            file = Path.GetTempFileName();
            File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, file, true);
            return ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
        }

        [Fact]
        public void SaveConnectionStringAddsUpdatesAndRemovesOnEmpty()
        {
            var config = OpenCopy(out _);
            ConfigurationHelper.SaveConnectionString("cam", "url=a", config);
            Assert.Equal("url=a", config.ConnectionStrings.ConnectionStrings["cam"].ConnectionString);
            ConfigurationHelper.SaveConnectionString("cam", "url=b", config);
            Assert.Equal("url=b", config.ConnectionStrings.ConnectionStrings["cam"].ConnectionString);
            ConfigurationHelper.SaveConnectionString("cam", "", config);
            Assert.Null(config.ConnectionStrings.ConnectionStrings["cam"]);
        }

        [Fact]
        public void SaveConnectionStringWithSaveWritesTheProgramsFile()
        {
            try
            {
                ConfigurationHelper.SaveConnectionString("saved", "url=c", true);
                Assert.Equal("url=c", ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None)
                    .ConnectionStrings.ConnectionStrings["saved"].ConnectionString);
            }
            finally
            {
                ConfigurationHelper.SaveConnectionString("saved", null, true);
            }
        }

        [Fact]
        public void SaveParameterSetsAndClearsButNeverCreatesAnEmptyKey()
        {
            var settings = OpenCopy(out _).AppSettings;
            ConfigurationHelper.SaveParameter(settings, "photoCount", "3");
            Assert.Equal("3", settings.Settings["photoCount"].Value);
            ConfigurationHelper.SaveParameter(settings, "photoCount", "");
            Assert.Null(settings.Settings["photoCount"].Value);
            ConfigurationHelper.SaveParameter(settings, "unknown", null);
            Assert.Null(settings.Settings["unknown"]);
        }

        [Fact]
        public void ProtocolsAreFoundByClassByNameAndByType()
        {
            var protocols = ((ProtocolsSection)ConfigurationManager.GetSection(Properties.Resources.STR_PROTOCOLSECTION)).Protocols;
            Assert.Equal(new[] { "AT modem", "Lync" },
                protocols.GetProtocols(Properties.Resources.STR_ALARMCLASS).Select(p => p.Name));
            Assert.Equal("LyncProtocol.LyncAlarmChannel, LyncProtocol", protocols.GetByName("lync").ProtocolType);
            Assert.Null(protocols.GetByName("none"));
            Assert.Equal("Lync", ConfigurationHelper.GetProtocol(typeof(LyncProtocol.LyncAlarmChannel)));
            Assert.Equal("", ConfigurationHelper.GetProtocol(typeof(string)));
        }
    }
}
