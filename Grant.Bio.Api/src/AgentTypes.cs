/*
 * Tells user agents from application agents; numbering starts at one, so zero matches neither.
 */
namespace Grant.Bio.Api {
    public enum AgentTypes {
        User = 1,
        Application
    }
}
