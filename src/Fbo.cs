/*
 * Wraps an offscreen render target made of a color texture and a depth texture, both width by
 * height, attached to a framebuffer object through the EXT framebuffer calls. The constructor
 * reserves the three GL names, so a GL context must be current when it runs. It then calls
 * build(), which gives the textures storage and sampling state and attaches them. Callers draw
 * into the target between bind() and unbind(), or between bindFBO() and unbindFBO(), and then
 * sample the results on the texture units passed in.
 */
using System;
using CSGL12;

namespace Taltalia
{
    internal class Fbo{

        GL gl;
        /// <summary>
        /// Units are offsets from GL_TEXTURE0. A unit of 2 selects GL_TEXTURE0 + 2 whenever this
        /// texture is bound.
        /// </summary>
        int textureHandle,textureUnit;
        int depthHandle,depthUnit;
        int fboHandle;
        int width,height;
    
        public Fbo(int width, int height,int textureUnit,int depthUnit, GL gl)
        {
            this.gl = gl;
            this.textureUnit = textureUnit;
            this.depthUnit = depthUnit;
            this.width = width;
            this.height = height;
            // Each name is generated by its own call into a fresh one-element array.
            int[] temp = new int[1];
            gl.glGenTextures(1, temp);
            textureHandle = temp[0];
            temp = new int[1];
            gl.glGenTextures(1, temp);
            depthHandle = temp[0];
            temp = new int[1];
            gl.glGenFramebuffersEXT(1, temp);
            fboHandle = temp[0];
            build();
    
        }

        void build()
        {
            //Textur
            gl.glActiveTexture(GL.GL_TEXTURE0 + textureUnit);
	        gl.glBindTexture (GL.GL_TEXTURE_2D ,textureHandle); 
	        gl.glTexParameteri(GL.GL_TEXTURE_2D,GL.GL_TEXTURE_WRAP_S,GL.GL_REPEAT);
            gl.glTexParameteri(GL.GL_TEXTURE_2D,GL.GL_TEXTURE_WRAP_T,GL.GL_REPEAT);
	        gl.glTexParameteri (GL.GL_TEXTURE_2D,GL.GL_TEXTURE_MIN_FILTER,GL.GL_NEAREST);
	        gl.glTexParameteri (GL.GL_TEXTURE_2D,GL.GL_TEXTURE_MAG_FILTER,GL.GL_NEAREST);
	        gl.glTexParameteri(GL.GL_TEXTURE_2D,GL.GL_GENERATE_MIPMAP,1); 
            // Passing null data allocates storage without uploading pixels, so the contents stay
            // undefined until something renders into them.
            int iformat = GL.GL_RGBA8, format=GL.GL_BGRA; 
            byte[] data=null;
	        gl.glTexImage2D(GL.GL_TEXTURE_2D, 0,iformat, width, height,0,format, GL.GL_UNSIGNED_BYTE,data); 
            gl.glBindTexture(GL.GL_TEXTURE_2D,0);
            //Depth
            gl.glActiveTexture(GL.GL_TEXTURE0 + depthUnit);
	        gl.glBindTexture (GL.GL_TEXTURE_2D ,depthHandle); 
	        gl.glTexParameteri(GL.GL_TEXTURE_2D,GL.GL_TEXTURE_WRAP_S,GL.GL_REPEAT);
            gl.glTexParameteri(GL.GL_TEXTURE_2D,GL.GL_TEXTURE_WRAP_T,GL.GL_REPEAT);
	        gl.glTexParameteri (GL.GL_TEXTURE_2D,GL.GL_TEXTURE_MIN_FILTER,GL.GL_NEAREST);
	        gl.glTexParameteri (GL.GL_TEXTURE_2D,GL.GL_TEXTURE_MAG_FILTER,GL.GL_NEAREST);
            // With compare mode on, a shadow-sampler lookup compares the r coordinate against the
            // stored depth with LEQUAL. The result comes back as an intensity instead of the raw
            // depth.
            gl.glTexParameteri(GL.GL_TEXTURE_2D, GL.GL_DEPTH_TEXTURE_MODE_ARB, GL.GL_INTENSITY);
            gl.glTexParameteri(GL.GL_TEXTURE_2D, GL.GL_TEXTURE_COMPARE_MODE_ARB, GL.GL_COMPARE_R_TO_TEXTURE);
            gl.glTexParameteri(GL.GL_TEXTURE_2D, GL.GL_TEXTURE_COMPARE_FUNC_ARB, GL.GL_LEQUAL);
            gl.glTexImage2D(GL.GL_TEXTURE_2D, 0, GL.GL_DEPTH_COMPONENT24, width, height, 0, GL.GL_DEPTH_COMPONENT, GL.GL_UNSIGNED_BYTE, data);
            gl.glBindTexture(GL.GL_TEXTURE_2D, 0);

            //FBO
            gl.glBindFramebufferEXT(GL.GL_FRAMEBUFFER_EXT,fboHandle);
            gl.glFramebufferTexture2DEXT(GL.GL_FRAMEBUFFER_EXT, GL.GL_COLOR_ATTACHMENT0_EXT, GL.GL_TEXTURE_2D, textureHandle, 0);
            gl.glFramebufferTexture2DEXT(GL.GL_FRAMEBUFFER_EXT, GL.GL_DEPTH_ATTACHMENT_EXT, GL.GL_TEXTURE_2D, depthHandle, 0);
            Renderlogic.getError(gl);
            getFboError();
            // Binding 0 returns drawing to the window's default framebuffer.
            gl.glBindFramebufferEXT(GL.GL_FRAMEBUFFER_EXT,0);
        }

        /// <summary>
        /// Only the storage is re-specified, using the same formats as build. The names stay
        /// attached, so the framebuffer keeps using the resized textures. Completeness is not
        /// checked again here.
        /// </summary>
        public void resize(int width,int height)
        {
            this.width = width;
            this.height = height;
            int iformat = GL.GL_RGBA8, format = GL.GL_BGRA;
            byte[] data = null;
            bindTexture();
            gl.glTexImage2D(GL.GL_TEXTURE_2D, 0, iformat, this.width, this.height, 0, format, GL.GL_UNSIGNED_BYTE, data);
            unbindTexture();

            bindDepth();
            gl.glTexImage2D(GL.GL_TEXTURE_2D, 0, GL.GL_DEPTH_COMPONENT24, this.width, this.height, 0, GL.GL_DEPTH_COMPONENT, GL.GL_UNSIGNED_BYTE, data);
            // Both unbind helpers leave GL_TEXTURE0 as the active unit.
            unbindDepth();
        }

        /// <summary>
        /// Binding the framebuffer also clears it, so each bind starts with empty color and depth
        /// attachments.
        /// </summary>
        public void bind()
        {
            bindFBO();
            bindTexture();
        }

        public void unbind()
        {
            unbindTexture();
            unbindFBO();
        }

        public void bindFBO()
        {
            gl.glBindFramebufferEXT(GL.GL_FRAMEBUFFER_EXT,fboHandle);
            gl.glDrawBuffer(GL.GL_COLOR_ATTACHMENT0_EXT);
            // This clear wipes whatever the previous pass left in the attachments. Draws that must
            // build on each other have to happen within one bind.
            gl.glClear(GL.GL_COLOR_BUFFER_BIT | GL.GL_DEPTH_BUFFER_BIT);
        }

        public void unbindFBO()
        {
            gl.glBindFramebufferEXT(GL.GL_FRAMEBUFFER_EXT,0);
            gl.glDrawBuffer(GL.GL_BACK);
            // The back buffer is cleared too, so anything drawn to the screen before unbinding is
            // lost. Render into this target first, then draw the frame.
            gl.glClear(GL.GL_COLOR_BUFFER_BIT | GL.GL_DEPTH_BUFFER_BIT);
        }

        public void bindTexture()
        {
            gl.glActiveTexture(GL.GL_TEXTURE0 + textureUnit);
            gl.glBindTexture(GL.GL_TEXTURE_2D,textureHandle);
        }

        public void unbindTexture()
        {
            gl.glBindTexture(GL.GL_TEXTURE_2D,0);
            // Resetting to unit 0 means later texture calls elsewhere act on GL_TEXTURE0 instead
            // of this object's unit.
            gl.glActiveTexture(GL.GL_TEXTURE0);
        }

        public void bindDepth()
        {
            gl.glActiveTexture(GL.GL_TEXTURE0 + depthUnit);
            gl.glBindTexture(GL.GL_TEXTURE_2D, depthHandle);
        }

        public void unbindDepth()
        {
            gl.glBindTexture(GL.GL_TEXTURE_2D, 0);
            gl.glActiveTexture(GL.GL_TEXTURE0);
        }

        public int getTextureUnit()
        {
            return textureUnit;
        }

        public void genMipMap()
        {	
            // Binds on whichever unit is currently active, not on textureUnit, and leaves that
            // unit with no texture afterwards.
            gl.glBindTexture(GL.GL_TEXTURE_2D,textureHandle);
            gl.glGenerateMipmapEXT(GL.GL_TEXTURE_2D);
            gl.glBindTexture(GL.GL_TEXTURE_2D,0);
        }

        public void getFboError()
        {
            // The status is for whatever framebuffer is currently bound, so the result only
            // describes this object while fboHandle is bound, as it is in build.
            int errCode = gl.glCheckFramebufferStatusEXT(GL.GL_FRAMEBUFFER_EXT);
            if (errCode != GL.GL_FRAMEBUFFER_COMPLETE_EXT)
            {
                // A status that matches no case keeps this default text in the printed message.
                string text = "none?!";
                switch (errCode)
                {
                    case GL.GL_FRAMEBUFFER_INCOMPLETE_ATTACHMENT_EXT:
                        text = "Incomplete attachment";
                        break;
                    case GL.GL_FRAMEBUFFER_INCOMPLETE_MISSING_ATTACHMENT_EXT:
                        text = "Missing attachment";
                        break;
                    case GL.GL_FRAMEBUFFER_INCOMPLETE_DIMENSIONS_EXT:
                        text = "Incomplete dimensions";
                        break;
                    case GL.GL_FRAMEBUFFER_INCOMPLETE_FORMATS_EXT:
                        text = "Incomplete formats";
                        break;
                    case GL.GL_FRAMEBUFFER_INCOMPLETE_DRAW_BUFFER_EXT:
                        text = "Incomplete draw buffer";
                        break;
                    case GL.GL_FRAMEBUFFER_INCOMPLETE_READ_BUFFER_EXT:
                        text = "Incomplete read buffer";
                        break;
                    case GL.GL_FRAMEBUFFER_UNSUPPORTED_EXT:
                        text = "Framebufferobjects unsupported";
                        break;
                }
                System.Console.WriteLine("Fehler beim erstell des frambuffers/textur: '" + text + "'");
            }
            else
            {
                System.Console.WriteLine("FBO COMPLETE");
            }
        }

    }

}
