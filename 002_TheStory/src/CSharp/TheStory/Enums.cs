/*
 * Declares the kinds of message and the player's gender choice.
 */
namespace TheStory
{
    internal enum MessageType
    {
        Heart,
        SweetTalk,
        Present,
        BadHeart,
        BadTalk,
        VeryBadMessage, // Extremly extremly very bad message
        /// <summary>
        /// The aliases mark ranges: Heart to VeryBadMessage (0–5) and Phone to Broom (6–8).
        /// </summary>
        _LastFlyingMessage = VeryBadMessage,
        Phone,
        Tv , 
        Broom , 
        _FirstBonus = Phone ,
        _LastBonus = Broom,

        /// <summary>
        /// Follows Broom (8), so it equals 9, the count of values.
        /// </summary>
        _NumMessageTypes
    };

    internal enum PlayerGender
    {
        Male,
        Female
    };
}
