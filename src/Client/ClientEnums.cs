/*
 * The OAuth grant types the client can log in with, and the states of a node or lesson game, kept
 * by name in the progress data.
 */
namespace Template.Client
{
    public enum AccessGrantType { Client, Password }
    public enum ItemState { available, complete }
}
