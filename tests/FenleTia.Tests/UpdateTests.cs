/*
 * Checks that sign-in asks about updating when the served version file is newer than the build's
 * own version, and asks nothing when the two match; each question is answered "No", and sign-in
 * still succeeds.
 */
using System.Text;
using Xunit;

namespace FenleTia.Tests
{
    public class UpdateTests
    {
        [Fact]
        public void ANewerVersionAsksAndTheSameVersionDoesNot()
        {
            using (Library lib = new Library())
            {
                lib.Server.Put("update/version.txt", Encoding.ASCII.GetBytes("99.0.0.0\n"));
                var asked = UI.AnswerMessage("No");
                Assert.True(lib.SignIn());
                Assert.Equal("FenleTia has new version. \r\n Update Now?", asked.Value);
                lib.Main.Dispose();
                // The build's own version: sign-in comes without a question.
                lib.Server.Put("update/version.txt", Encoding.ASCII.GetBytes(typeof(FrmMain).Assembly.GetName().Version.ToString()));
                asked = UI.AnswerMessage("No");
                Assert.True(lib.SignIn());
                Assert.Null(asked.Value);
            }
        }
    }
}
