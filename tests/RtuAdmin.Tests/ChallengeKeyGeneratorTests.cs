using System;
using System.IO;
using Xunit;
using Zalnemex.ChallengeKeyGenerator;
using Zalnemex.Security;

namespace RtuAdmin.Tests
{
    [Collection("Console")]
    public class ChallengeKeyGeneratorTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "keygen-" + Guid.NewGuid().ToString("N"));
        private readonly DateTime _today = DateTime.UtcNow;

        public ChallengeKeyGeneratorTests()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "tb3.mdb"), "");
            File.WriteAllText(Path.Combine(_folder, "Project.1.manifest"), "tb3.mdb 1234");
            Environment.SetEnvironmentVariable("CLIPBOARD_FILE", Path.Combine(_folder, "clipboard"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("CLIPBOARD_FILE", null);
            Directory.Delete(_folder, true);
        }

        // The token as the administrator returns it: the customer's token with a signature line after it.
        private static string Signed(string token)
        {
            return token + "\r\n| signature\r\n---------------------------";
        }

        private string RequestToken()
        {
            var service = new AuthenticationResetService(_today);
            return service.GetChallengeKey(new FileInfo(Path.Combine(_folder, service.ManifestFilename)));
        }

        [Fact]
        public void Request_token_names_user_date_version_and_manifest_hash_and_goes_through_the_clipboard()
        {
            var token = RequestToken();
            var lines = token.Split(new[] { "\r\n" }, StringSplitOptions.None);

            Assert.Equal(7, lines.Length);
            Assert.Equal("| " + Environment.UserDomainName + "/" + Environment.UserName, lines[1]);
            Assert.Equal(string.Format("| {0:yyyyMMdd} ", _today), lines[3]);
            Assert.Equal("| 6.1.20", lines[4].Split('+')[0]);
            Assert.True(lines[5].Length > 20);
            Assert.True(new AuthenticationResetService(_today).ValidateManifest(Signed(token), _folder));

            Clipboard.PlaceInClipboard(token);
            Assert.Equal(token, Clipboard.GetFromClipboard());
        }

        [Fact]
        public void Manifest_check_fails_once_the_manifest_changes()
        {
            var token = Signed(RequestToken());
            File.AppendAllText(Path.Combine(_folder, "Project.1.manifest"), " changed");

            Assert.False(new AuthenticationResetService(_today).ValidateManifest(token, _folder));
        }

        [Fact]
        public void Environment_check_passes_for_a_fresh_token_and_fails_once_it_is_over_three_days_old()
        {
            var token = Signed(RequestToken());

            Assert.True(new AuthenticationResetService(_today.AddDays(3)).ValidateEnvironment(token));
            Assert.False(new AuthenticationResetService(_today.AddDays(4)).ValidateEnvironment(token));
        }

        [Fact]
        public void Generate_without_a_token_in_the_clipboard_says_so_and_signs_nothing()
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                new SignResetTokenWorkflow().Run();
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("ERROR: Customer token not found.", output.ToString());
            Assert.Null(Clipboard.GetFromClipboard());
        }
    }
}
