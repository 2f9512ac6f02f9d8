/*
 * Names the six family characters; the order and the name Granddad differ from GameScene.Workers,
 * so indexes and names do not carry over between them.
 */
namespace Lorlara
{
    public enum CharacterType
    {
        Granddad,
        Dad,
        Grandma,
        MC,
        Mum,
        Brother
    }
}
