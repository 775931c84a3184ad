/*
 * Checks the text wire form of server messages. A serialized message starts with its type's full
 * name and "&", and decodes back with every field intact. A reply whose error is set is thrown on
 * decoding as an exception that still carries the decoded reply. Text that names a non-message
 * type, or has no separator, decodes to null.
 */
using GenericServer;
using Xunit;

public class MessageWireTests {

        [Fact]
        public void MessageRoundTripKeepsItsFields() {
                LoginMessage msg = new LoginMessage();
                msg.sessionId = 12;
                msg.sequence = 3;
                // The "&" in this value is the same character that ends the type name, so the
                // round trip shows it stays part of the field.
                msg.email = "a&b@example.org";
                msg.password = "secret";
                msg.clientVersion = "1.0.0";
                string wire = MessageSerializer.serialize(msg);
                Assert.StartsWith("GenericServer.LoginMessage&", wire);
                LoginMessage back = Assert.IsType<LoginMessage>(MessageDeserializer.deserialize(wire));
                Assert.Equal(12, back.sessionId);
                Assert.Equal(3, back.sequence);
                Assert.Equal("a&b@example.org", back.email);
                Assert.Equal("secret", back.password);
                Assert.Equal("1.0.0", back.clientVersion);
        }

        [Fact]
        public void ReplyWithErrorComesBackAsExceptionCarryingTheReply() {
                LoginReply reply = new LoginReply();
                reply.error = "Account is banned!";
                reply.newSessionId = 7;
                string wire = MessageSerializer.serialize(reply);
                // The reply's error text becomes the exception's Message.
                MessageErrorException ex = Assert.Throws<MessageErrorException>(() => MessageDeserializer.deserialize(wire));
                Assert.Equal("Account is banned!", ex.Message);
                LoginReply carried = Assert.IsType<LoginReply>(ex.msg);
                Assert.Equal(7, carried.newSessionId);
        }

        [Fact]
        public void UnknownOrMalformedTextGivesNull() {
                Assert.Null(MessageDeserializer.deserialize("System.String&<x/>"));
                Assert.Null(MessageDeserializer.deserialize("no separator"));
        }
}
