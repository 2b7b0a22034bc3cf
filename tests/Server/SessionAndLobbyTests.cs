// Tests of the UniNote server replacement (stubs/Server): the session (token -> member), the lobby (brainstorms,
// widgets, comments, reactions, joining through the waiting room) and the photos of the Unsplash replacement.
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace UniNote.Tests
{
    using UniNote.Server;

    public class ServerSessionAndLobbyTests
    {
        [Fact]
        public async Task Two_members_sign_in_and_an_unknown_token_is_refused()
        {
            // The using declaration disposes the server when the test method ends, so each test
            // starts from its own fresh server.
            using var server = new ServerRun();
            await server.SignIn("token-1", 1);
            await server.SignIn("token-2", 2);
            var stranger = await server.Open();
            // The stranger reads the ServerReady event before sending anything, so the token check
            // is made on a connection that is already set up.
            await stranger.Next("ServerReady");
            await stranger.Send("check token", "token-x");
            await stranger.Next("invalid token");
            // A refused token must not be followed by a new id event, so a stranger is never given
            // an identity.
            await stranger.None("new id");

            Assert.Equal(HttpStatusCode.Unauthorized, (await server.Call("token-x", "members.php")).status);
            // Both an unknown token and no token at all get 401 from the REST side.
            Assert.Equal(HttpStatusCode.Unauthorized, (await server.Call(null, "members.php")).status);
            // A known token with a missing required parameter gets 400 and a message naming the
            // parameter, not 401.
            Assert.Equal((HttpStatusCode.BadRequest, "missing idBrainstorm"), await server.Call("token-1", "brainstorms/participants.php"));
            // The member list returns ids 1 to 4 in order even though only two members signed in,
            // so it does not depend on who is connected.
            Assert.Equal(new[] { 1, 2, 3, 4 }, (await server.Rest("token-2", "members.php")).AsArray().Select(m => (int)m["idMember"]));
        }

        [Fact]
        public async Task Lobby_widgets_comments_reactions_and_joining_reach_the_other_member()
        {
            using var server = new ServerRun();
            var alice = await server.SignIn("token-1", 1);
            var bruno = await server.SignIn("token-2", 2);
            var created = (JsonObject)await Scenario.CreateBrainstorm(server);
            // The creator gets role 1 and invitation state 1. The participant count comes back as
            // the string "2", not a number.
            Assert.Equal((1, 2, "SWOT", "Alice Martin", "2"), ((int)created["idBrainstormRole"], (int)created["idInvState"],
                (string)created["libBrainstormBackground"], (string)created["organisatorName"], (string)created["nbrParticipants"]));
            string id = created["idBrainstorm"].ToString(), code = (string)created["code"];
            // The participant list is relayed as a JSON string rather than an array, and it gives
            // member 2 the role 3.
            created["participant"] = "[{\"idMb\":2,\"idBrRl\":3}]";
            await alice.Send("create brainstorm", created);
            var widget = await bruno.NextLiteral("create brainstorm widget");
            // Bruno's widget carries his own role 3, not the organiser's 1, so the role is worked
            // out per recipient from the participant list.
            Assert.Equal((code, 3, 1, 1), ((string)widget["code"], (int)widget["idBrainstormRole"], (int)widget["idInvState"], (int)widget["idBrainstormStatus"]));
            await server.Rest("token-2", "brainstorms/participants/updateInvState.php", ("idBrainstorm", id), ("idInvState", "2"));
            // Index 1 is the second participant, Bruno, whose state 2 now reads as accepted.
            var invited = (await server.Rest("token-1", "brainstorms/participants.php", ("idBrainstorm", id)))[1];
            Assert.Equal((2, 3, "accepted"), ((int)invited["idMember"], (int)invited["idBrainstormRole"], (string)invited["libInvitationState"]));

            var told = await server.Rest("token-1", "brainstorms/update.php", ("idBrainstorm", id), ("name", "Better ideas"));
            // The participant list returned by update.php is passed on as text, so the relay knows
            // whom to notify.
            await alice.Send("update brainstorm", new JsonObject { ["participant"] = told.ToJsonString(), ["idBrainstorm"] = id, ["name"] = "Better ideas" });
            Assert.Equal("Better ideas", (string)(await bruno.NextLiteral("update brainstorm widget"))["name"]);

            var comment = await server.Rest("token-2", "brainstorms/comments/create.php", ("idBrainstorm", id), ("comment", "Hello"));
            // Comment fields come back as strings, and a comment with no parent has an empty
            // idParentComment.
            Assert.Equal(("2", "Bruno", code, ""), ((string)comment["idMember"], (string)comment["firstname"], (string)comment["brainstormCode"], (string)comment["idParentComment"]));
            await bruno.Send("new brainstorm comment", comment);
            Assert.Equal("Hello", (string)(await alice.NextJson("new brainstorm comment"))["comment"]);
            string idComment = (string)comment["idComment"];
            // The route has trailing whitespace and a newline, and the call still reaches the
            // reaction handler.
            var react = await server.Rest("token-1", "brainstorms/comments/reaction/update.php \n", ("idReact", "3"), ("idComment", idComment));
            Assert.Equal(3, (int)react["data"]["idReact"]);
            await alice.Send("new comment reaction", new JsonObject { ["idComment"] = idComment, ["brainstormCode"] = code, ["reaction"] = new JsonArray() });
            // The reaction list is sent empty, yet Bruno receives the stored reaction, so the
            // server builds the list itself. Reaction id 3 shows up as reactionIndex 2, and the
            // user ids are strings.
            Assert.Equal("{\"reactionList\":[{\"usersId\":[\"1\"],\"reactionIndex\":2}]}", (await bruno.NextJson("new comment reaction"))["reactionListWrapper"].ToJsonString());
            // Values pair with keys by position. The first key carries a trailing space, and the
            // lookup still finds the brainstorm.
            await bruno.Send("get brainstorm comment", new JsonObject { ["keys"] = new JsonArray("idBrainstorm ", "code", "idEntity"), ["values"] = new JsonArray(id, code, "1") });
            var comments = await bruno.NextJson("comments received");
            // The stored reaction keeps numeric id_react and id_mb fields.
            Assert.Equal("[{\"id_react\":3,\"id_mb\":1}]", comments.AsArray().Single()["reaction"].ToJsonString());

            // Not started: Bruno waits; Alice (organiser) goes in, and her board opening lets Bruno in.
            var properties = new JsonObject { ["code"] = code, ["idBrainstorm"] = int.Parse(id) }.ToJsonString();
            await bruno.Send("try join brainstorm", new JsonObject { ["brainstormProperties"] = properties, ["idEntity"] = "1", ["accessToken"] = "token-2" });
            // The waiting room event carries just the code, because the brainstorm has not
            // started.
            Assert.Equal(code, await bruno.Next("waiting room"));
            await alice.Send("try join brainstorm", new JsonObject { ["brainstormProperties"] = properties, ["idEntity"] = "1", ["accessToken"] = "token-1" });
            Assert.Equal($"{{\"code\":\"{code}\",\"userRole\":1}}", await alice.Next("brainstorm found"));
            // Only the organiser is let in at this point; Bruno must still get nothing.
            await bruno.None("brainstorm found");
            await alice.Send("brainstorm joined", new JsonObject { ["code"] = code, ["idEntity"] = "1" });
            Assert.Equal($"{{\"code\":\"{code}\",\"userRole\":3}}", await bruno.Next("brainstorm found"));
            // Once the organiser's board reports it is joined, the waiting member is let in with
            // role 3. The widget is also updated to status 2.
            Assert.Equal(2, (int)(await bruno.NextLiteral("update brainstorm widget"))["idBrainstormStatus"]);

            var gone = await server.Rest("token-1", "brainstorms/delete.php", ("idBrainstorm", id));
            await alice.Send("delete brainstorm", new JsonObject { ["idBrainstorm"] = id, ["brainstormCode"] = code, ["participant"] = gone.ToJsonString() });
            Assert.Equal(int.Parse(id), (int)(await bruno.NextLiteral("delete brainstorm widget"))["idBrainstorm"]);
            // After the delete, Bruno's brainstorm list is empty.
            Assert.Empty((await server.Rest("token-2", "brainstorms.php")).AsArray());
        }

        [Fact]
        public async Task Deleting_a_comment_deletes_its_answers_and_theirs()
        {
            using var server = new ServerRun();
            string id = (await Scenario.CreateBrainstorm(server))["idBrainstorm"].ToString();
            // The helper adds a comment as member 2 and returns its id. An empty parent makes it a
            // top-level comment.
            async Task<string> Comment(string text, string parent = "") =>
                (string)(await server.Rest("token-2", "brainstorms/comments/create.php", ("idBrainstorm", id), ("comment", text), ("idParentComment", parent)))["idComment"];
            // These comments form a chain from Root to Answer to Deeper, plus a separate top-level
            // comment, Other.
            string root = await Comment("Root"), answer = await Comment("Answer", root), deeper = await Comment("Deeper", answer), other = await Comment("Other");

            var deleted = await server.Rest("token-1", "brainstorms/comments/delete.php", ("idBrainstorm", id), ("idComment", root));
            // The delete returns the whole chain in order, root first, so answers of answers are
            // removed too.
            Assert.Equal(new[] { root, answer, deeper }, deleted.AsArray().Select(c => c["idComment"].ToString()));
            var bruno = await server.SignIn("token-2", 2);
            // This request sends only idBrainstorm, without the keys and values arrays used
            // earlier.
            await bruno.Send("get brainstorm comment", new JsonObject { ["idBrainstorm"] = id });
            Assert.Equal(other, (string)(await bruno.NextJson("comments received")).AsArray().Single()["idComment"]);
        }

        [Fact]
        public async Task Photos_are_small_real_pngs_made_from_their_id()
        {
            using var server = new ServerRun();
            // Index 2 is the third of the three listed photos, the one whose id is photo-3.
            var photo = JsonNode.Parse(await (await server.Get("/photos?count=3")).Content.ReadAsStringAsync())[2];
            byte[] png = await (await server.Get("/photos/photo-3?size=thumb")).Content.ReadAsByteArrayAsync();
            // Word reads four bytes as a big-endian 32-bit integer, the byte order PNG uses.
            int Word(int at) => png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
            // Bytes 1 to 3 are PNG's signature letters. Offsets 16 and 20 hold the IHDR width and
            // height, after the 8-byte signature and the chunk's 4-byte length and 4-byte type.
            // The thumbnail is the listed size divided by 50 with integer division, so a width of
            // 1000 would give 20.
            Assert.Equal(("photo-3", "PNG", (int)photo["width"] / 50, (int)photo["height"] / 50), ((string)photo["id"], Encoding.ASCII.GetString(png, 1, 3), Word(16), Word(20)));
            // Bytes 12 to 28 are the 4-byte IHDR type plus its 13 data bytes, the input of the
            // chunk CRC stored at offset 29.
            Assert.Equal((uint)Word(29), ServerApp.Crc32(png[12..29]));
            // An unknown photo id gets 404.
            Assert.Equal(HttpStatusCode.NotFound, (await server.Get("/photos/nope")).StatusCode);
        }
    }
}
